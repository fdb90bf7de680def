/*
 * Runs the updater end to end. Each test gets a fresh temp folder holding old copies of five
 * files, a loopback HTTP server on a background thread serving new copies from the served map, and
 * a config beside a copied AlvaLin.exe that points its UpdateServer setting at that server. Tests
 * start the updater, either under mono or through script to give it a terminal, gather its stdout
 * and stderr into one buffer, then check which files were replaced. The served Narzil.Win.exe is a
 * small emitted program that leaves narzil.mark, so that file's appearance shows the updater
 * launched it. Dispose stops the listener, which ends the server thread, and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using Xunit;

namespace Program.Tests
{
    // Runs the real updater (mono AlvaLin.exe) in a temp folder against a loopback server started here.
    public class AlvaLinTests : IDisposable
    {
        /// <summary>
        /// These names are written old into the folder and served new; the second test drops one of
        /// them from served to force a 404.
        /// </summary>
        static readonly string[] FileNames = { "MELNERAUtilities.dll", "Narzil.Win.exe", "Narzil.Module.dll", "Narzil.Module.Win.dll", "Model.xafml" };
        const string ErrorText = "Phat sinh loi! Hay kiem tra ket noi internet.";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test has its own folder, listener and
        /// served map.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "alvalin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Maps a request path without its leading slash to the body returned for it. The server
        /// thread reads it, and tests change it only before starting the updater.
        /// </summary>
        readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back once the listener has
        /// started.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Filled by the process's output and error events on other threads, so every access locks
        /// it.
        /// </summary>
        readonly StringBuilder output = new StringBuilder();

        public AlvaLinTests()
        {
            Directory.CreateDirectory(dir);
            foreach (var name in FileNames)
            {
                // Old and new contents differ, so a byte comparison after the run shows whether
                // each file was replaced.
                File.WriteAllText(Path.Combine(dir, name), "old " + name);
                served[name] = Encoding.UTF8.GetBytes("new " + name);
            }
            // Replaced with a runnable assembly because the first test expects the updater to
            // start it.
            served["Narzil.Win.exe"] = BuildNarzilWin();

            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Background, so a server still blocked in AcceptTcpClient does not keep the test
            // process alive.
            new Thread(Serve) { IsBackground = true }.Start();

            // CodeBase is a file URI for the test assembly; AlvaLin.exe is expected to sit next to
            // it.
            var testsFolder = Path.GetDirectoryName(new Uri(typeof(AlvaLinTests).Assembly.CodeBase).LocalPath);
            File.Copy(Path.Combine(testsFolder, "AlvaLin.exe"), Path.Combine(dir, "AlvaLin.exe"));
            // The address ends in a slash, and the server treats the path after that slash as the
            // file name.
            File.WriteAllText(Path.Combine(dir, "AlvaLin.exe.config"),
                $"<configuration><appSettings><add key=\"UpdateServer\" value=\"http://127.0.0.1:{port}/\" /></appSettings></configuration>");
        }

        [Fact]
        public void ReplacesOldFilesAndStartsNarzilWin()
        {
            using (var process = Start("mono", "AlvaLin.exe"))
            {
                // The whole update gets sixty seconds, and the collected output becomes the
                // failure message.
                Assert.True(process.WaitForExit(60000), Output);
            }
            foreach (var name in FileNames)
            {
                Assert.Equal(served[name], File.ReadAllBytes(Path.Combine(dir, name)));
            }
            // narzil.mark may appear only after the updater has exited, so it is polled for rather
            // than checked once.
            Assert.True(WaitFor(() => File.Exists(Path.Combine(dir, "narzil.mark"))), Output);
        }

        [Fact]
        public void MissingFileReportsErrorWaitsForKeyAndOthersStillArrive()
        {
            served.Remove("Narzil.Module.dll");
            // Under Mono, Console.ReadKey returns at once when stdio is redirected, so a terminal (script's pty) is needed to see the wait.
            using (var process = Start("script", "-qec \"mono AlvaLin.exe\" /dev/null"))
            {
                // The error text shows that the missing file got a 404. Two seconds later the
                // updater must still be running, waiting for a key.
                Assert.True(WaitFor(() => Output.Contains(ErrorText)), Output);
                Thread.Sleep(2000);
                Assert.False(process.HasExited, Output);
                // Model.xafml comes after the missing file in the list and is still old while the
                // updater waits, so later files are not fetched before a key is pressed.
                Assert.Equal("old Model.xafml", File.ReadAllText(Path.Combine(dir, "Model.xafml")));
                // Any key will do; it reaches the program through the pty that script opened.
                process.StandardInput.Write('x');
                process.StandardInput.Flush();
                Assert.True(process.WaitForExit(60000), Output);
            }
            Assert.Equal("old Narzil.Module.dll", File.ReadAllText(Path.Combine(dir, "Narzil.Module.dll"))); // a failed download keeps the old copy
            // served no longer holds the removed name, so only the files that were available are
            // checked here.
            foreach (var name in served.Keys)
            {
                Assert.Equal(served[name], File.ReadAllBytes(Path.Combine(dir, name)));
            }
        }

        public void Dispose()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends Serve.
            listener.Stop();
            try
            {
                // An IOException while deleting is ignored so that cleanup cannot fail a test.
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }

        string Output
        {
            get { lock (output) return output.ToString(); }
        }

        Process Start(string fileName, string arguments)
        {
            var info = new ProcessStartInfo(fileName, arguments)
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all makes Mono match file paths without regard to case or path
            // separators.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["TERM"] = "xterm";
            var process = Process.Start(info);
            // e.Data is null when a stream ends; AppendLine then adds only a line break.
            DataReceivedEventHandler append = (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += append;
            process.ErrorDataReceived += append;
            // Asynchronous reading starts only after both handlers are attached, so no early line
            // is lost.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Polls up to 200 times, 100 ms apart, about 20 seconds in all. It then returns one last
        /// check, so a condition that turns true during the final sleep still passes.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        // A minimal HTTP server (HttpListener's timers can hang Mono's AppDomain unload in the xunit runner).
        void Serve()
        {
            try
            {
                while (true)
                {
                    // Each connection serves one request: the reply says Connection: close, and
                    // the client is disposed after it.
                    using (var client = listener.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        // The request line reads like GET /name HTTP/1.1; its second token,
                        // without the slash, is the key into served.
                        var path = reader.ReadLine().Split(' ')[1].TrimStart('/');
                        // Headers are skipped up to the blank line that ends them, and their
                        // content is not used.
                        while (reader.ReadLine() != "")
                        {
                        }
                        var found = served.TryGetValue(path, out var body);
                        // A name that is not in served gets 404 with Content-Length 0 and no body.
                        var head = Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                            + $"\r\nContent-Length: {(found ? body.Length : 0)}\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        if (found)
                        {
                            stream.Write(body, 0, body.Length);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // the listener was stopped by Dispose
            }
        }

        // The served Narzil.Win.exe: a managed program whose Main writes narzil.mark in its current folder.
        static byte[] BuildNarzilWin()
        {
            // The emitted assembly is saved to a throwaway folder, its bytes are read, and the
            // folder is deleted, so only the bytes remain.
            var folder = Path.Combine(Path.GetTempPath(), "narzil-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Narzil.Win"), AssemblyBuilderAccess.Save, folder);
            var type = assembly.DefineDynamicModule("Narzil.Win", "Narzil.Win.exe").DefineType("Program");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            var il = main.GetILGenerator();
            // Main amounts to File.WriteAllText("narzil.mark", "started"). The relative path
            // resolves against the current folder of whatever starts the program, and the first
            // test looks for the file in the updater's folder.
            il.Emit(OpCodes.Ldstr, "narzil.mark");
            il.Emit(OpCodes.Ldstr, "started");
            il.Emit(OpCodes.Call, typeof(File).GetMethod("WriteAllText", new[] { typeof(string), typeof(string) }));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            // A console entry point makes the saved file a runnable exe rather than a library.
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save("Narzil.Win.exe");
            var bytes = File.ReadAllBytes(Path.Combine(folder, "Narzil.Win.exe"));
            Directory.Delete(folder, true);
            return bytes;
        }
    }
}
