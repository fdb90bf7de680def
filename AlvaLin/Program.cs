/*
 * Updates an installed desktop program in place. It stops any running Narzil.Win processes,
 * downloads each name in a fixed file list from an update server, writes each file over the copy
 * in the current directory, then starts Narzil.Win.exe again. The server address comes from the
 * UpdateServer app setting, or a built-in address when that key is absent. A failed download is
 * reported and waits for a key, and then the loop goes on with the remaining files.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.IO;

namespace AlvaLin
{
    class Program
    {
        static void Main(string[] args)
        {
            foreach (var pro in Process.GetProcessesByName("Narzil.Win"))
            {

                pro.Kill();
                // Waiting for each process to exit lets Windows release the executable and its
                // libraries, which cannot be overwritten while they are loaded.
                pro.WaitForExit();
            }

            Console.WriteLine(@"
              _   _                _ _ 
             | \ | |              (_) |
             |  \| | __ _ _ __ _____| |
             | . ` |/ _` | '__|_  / | |
             | |\  | (_| | |   / /| | |
             |_| \_|\__,_|_|  /___|_|_|
                           
            ");

            System.Threading.Thread.Sleep(1000);
            string link_update_server = System.Configuration.ConfigurationManager.AppSettings["UpdateServer"] ?? @"https://updates.example/app/master/";
            string[] fileList = { "MELNERAUtilities.dll", "Narzil.Win.exe", "Narzil.Module.dll", "Narzil.Module.Win.dll", "Model.xafml" };
            foreach (string fileName in fileList)
            {
                string currentPath = System.Environment.CurrentDirectory;
                string deleteFile = currentPath + string.Format(@"\{0}", fileName);


                // The address is built by plain concatenation, so the base must end in a slash: a
                // base ending in /app/ gives .../app/Model.xafml.
                string fileURL = link_update_server + fileName;
                try
                {
                    Console.WriteLine("Bat dau tai file " + fileName);
                    var uri = new Uri(fileURL);

                    using (var client = new WebClient())
                    {
                        ServicePointManager.Expect100Continue = true;
                        // These settings are process-wide and are set before the request, so the
                        // download negotiates TLS 1.2 only.
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        client.Headers.Add("User-Agent", "Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/46.0.2490.33 Safari/537.36");
                        byte[] data = client.DownloadData(uri);

                        // The old file goes only once the new one has arrived.
                        if (System.IO.File.Exists(deleteFile))
                        {
                            System.IO.File.Delete(deleteFile);
                        }
                        System.IO.File.WriteAllBytes(currentPath + string.Format(@"\{0}", fileName), data);
                    }

                    Console.WriteLine("Hoan thanh tai file: " + fileName);
                    Console.WriteLine("-------------------------------");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Phat sinh loi! Hay kiem tra ket noi internet.");
                    Console.WriteLine(ex);
                    Console.ReadKey();
                }
            }

            System.Threading.Thread.Sleep(3000);

            Process.Start("Narzil.Win.exe");
        }
    }
}
