/*
 * Tests the module's dealings with outside services, run against local stub servers: mail written
 * as .eml files into a folder, a Slack receiver whose stored messages are polled, a DynamoDB
 * endpoint, and Google Sheets data read from CSV files. Small helpers read those results back:
 * they list and clear the mail files, pull out decoded headers and MIME parts, poll Slack
 * attachments, read DynamoDB items by Id, and reach into the loaded configuration so a test can
 * change an appSettings value while it runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using DevExpress.Persistent.BaseImpl;
using Newtonsoft.Json.Linq;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.Importers;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using Slack.Webhooks;
using Xunit;

namespace Program.Tests
{
    // Runs against the servers of stubs/servers.sh: Google Sheets 8701, Slack receiver 8702, DynamoDB 8703.
    public class ServicesTests
    {
        /// <summary>
        /// A path relative to the working directory; the mail tests clear it first and expect
        /// exactly the files they caused.
        /// </summary>
        const string MailFolder = "run/test-mail";

        /// <summary>
        /// Creating the folder first means a missing folder gives an empty list; CRLF is turned
        /// into LF so the parsing regexes can use \n alone.
        /// </summary>
        static string[] Mails()
        {
            Directory.CreateDirectory(MailFolder);
            return Directory.GetFiles(MailFolder, "*.eml").Select(f => File.ReadAllText(f).Replace("\r\n", "\n")).ToArray();
        }

        /// <summary>
        /// Removes only the .eml files and leaves the folder in place.
        /// </summary>
        static void ClearMail() => Array.ForEach(Directory.GetFiles(Directory.CreateDirectory(MailFolder).FullName, "*.eml"), File.Delete);

        // A header of the message, unfolded, with its encoded words decoded.
        static string Header(string mail, string name) => Decode(Regex.Match(mail, "^" + name + @": ([^\n]*(\n[ \t][^\n]*)*)", RegexOptions.Multiline).Groups[1].Value);

        /// <summary>
        /// First joins encoded words separated only by whitespace, then replaces each utf-8 word
        /// with its text, using base64 for B and QBytes for Q; words in any other charset are left
        /// as they are.
        /// </summary>
        static string Decode(string text) => Regex.Replace(Regex.Replace(text, @"\?=\s+=\?", "?==?"), @"=\?utf-8\?([BQ])\?(.*?)\?=",
            m => Encoding.UTF8.GetString(m.Groups[1].Value.ToUpper() == "B" ? Convert.FromBase64String(m.Groups[2].Value) : QBytes(m.Groups[2].Value)), RegexOptions.IgnoreCase);

        /// <summary>
        /// In Q encoding "=" starts a two-digit hex byte and its two digits are skipped, "_" stands
        /// for a space, and any other character is taken as its byte; for example "a_=C3=A9" gives
        /// 'a', ' ', 0xC3, 0xA9.
        /// </summary>
        static byte[] QBytes(string text)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                bytes.Add(text[i] == '=' ? Convert.ToByte(text.Substring(i + 1, 2), 16) : (byte)(text[i] == '_' ? ' ' : text[i]));
                if (text[i] == '=') i += 2;
            }
            return bytes.ToArray();
        }

        // The MIME parts: decoded headers and base64-decoded content.
        static List<Tuple<string, byte[]>> Parts(string mail)
        {
            // The boundary comes from the first boundary= parameter, quoted or not. Splitting on
            // "--" plus the boundary leaves the preamble first, which is skipped; the closing
            // piece has no blank line and is dropped. Each body is read as base64, whose line
            // breaks Convert.FromBase64String ignores.
            string boundary = Regex.Match(mail, @"boundary=""?([^""\n]+)").Groups[1].Value;
            return mail.Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1).Where(p => p.Contains("\n\n"))
                .Select(p => Tuple.Create(Decode(p.Substring(0, p.IndexOf("\n\n"))), Convert.FromBase64String(p.Substring(p.IndexOf("\n\n")).Trim()))).ToList();
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart (about ten seconds), flattening the attachments of
        /// every stored message; if nothing matches it returns an empty list, so a caller's
        /// Single() then fails.
        /// </summary>
        static List<JObject> Slack(Func<JObject, bool> match)
        {
            for (int i = 0; i < 100; i++)
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    var found = JArray.Parse(client.DownloadString("http://127.0.0.1:8702/messages"))
                        .SelectMany(m => m["attachments"]).Cast<JObject>().Where(match).ToList();
                    if (found.Count > 0) return found;
                }
                Thread.Sleep(100);
            }
            return new List<JObject>();
        }

        /// <summary>
        /// The endpoint is set by URL, so the region used to sign requests has to be given
        /// separately.
        /// </summary>
        static AmazonDynamoDBClient Dynamo() => new AmazonDynamoDBClient(new BasicAWSCredentials("local", "local"),
            new AmazonDynamoDBConfig { ServiceURL = "http://127.0.0.1:8703", AuthenticationRegion = "ap-southeast-1" });

        /// <summary>
        /// Items in the table are keyed by a string attribute named Id.
        /// </summary>
        static Dictionary<string, AttributeValue> Key(string id) => new Dictionary<string, AttributeValue> { { "Id", new AttributeValue(id) } };

        static Dictionary<string, AttributeValue> Item(string id)
        {
            // The third argument asks for a consistent read, so a value pushed just before is
            // seen.
            using (var client = Dynamo()) return client.GetItem(new GetItemRequest("HAN-DanhMucRuou", Key(id), true)).Item;
        }

        // Mono's appSettings are rebuilt on each read from the configuration it loaded once (ClientConfigurationSystem.cfg).
        static KeyValueConfigurationElement Setting(string key)
        {
            // The private configSystem holds the Configuration in its cfg field; the element
            // returned is the live one, so setting its Value changes what later appSettings reads
            // return.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            return ((Configuration)system.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system)).AppSettings.Settings[key];
        }

        /// <summary>
        /// The report's date range appears in the attachment's file name in day-month-year form,
        /// which the first mail test checks.
        /// </summary>
        static KiemKho NewKiemKho(TestApp app) => app.Create<KiemKho>(k => { k.TuNgay = new DateTime(2024, 3, 1); k.DenNgay = new DateTime(2024, 3, 31); k.XacNhanGuiEmail = true; });

        [Fact]
        public void GuiEmailMailsReportAsPdf()
        {
            // Clearing first makes Single() count only the mail sent by this test.
            ClearMail();
            using (var app = new TestApp())
            {
                KiemKho kiemKho = NewKiemKho(app);
                // The action looks the report up by this display name; the next test shows what
                // happens when none exists.
                app.Create<ReportDataV2>(r => r.DisplayName = "Báo cáo tồn kho");
                app.Run(kiemKho, "Gửi email", new EmailGuiReport { Email = "kho@mail.example", TieuDe = "Tồn kho tháng 3", NoiDungEmail = "<p>Kính gửi anh Đức</p>" });
                Assert.Equal("Gửi email thành công", kiemKho.GhiChu);
                string mail = Mails().Single();
                Assert.Equal("kho@mail.example", Header(mail, "To"));
                Assert.Equal("Tồn kho tháng 3", Header(mail, "Subject"));
                var parts = Parts(mail);
                // The HTML part, base64-decoded, must equal the email content exactly, accents
                // included.
                Assert.Equal("<p>Kính gửi anh Đức</p>", Encoding.UTF8.GetString(parts.Single(p => p.Item1.Contains("text/html")).Item2));
                var pdf = parts.Single(p => p.Item1.Contains("application/pdf"));
                Assert.Contains("filename=\"Báo cáo tồn kho từ ngày 01-03-2024 đến ngày 31-03-2024.pdf\"", pdf.Item1);
                // Every PDF starts with the "%PDF" signature.
                Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Item2));
            }
        }

        [Fact]
        public void GuiEmailWithoutReportOrWithBadAddressSendsNothingAndNoAddressGoesToAdmin()
        {
            ClearMail();
            using (var app = new TestApp())
            {
                KiemKho kiemKho = NewKiemKho(app);
                // With no report the action still records success, with a suffix, but the
                // Assert.Empty below shows that no mail was written.
                app.Run(kiemKho, "Gửi email", new EmailGuiReport { Email = "kho@mail.example", TieuDe = "T", NoiDungEmail = "N" });
                Assert.Equal("Gửi email thành công - Không tồn tại Report.", kiemKho.GhiChu);
                app.Create<ReportDataV2>(r => r.DisplayName = "Báo cáo tồn kho");
                // An address that cannot be parsed leaves a failure note and sends nothing.
                app.Run(kiemKho, "Gửi email", new EmailGuiReport { Email = "not-an-address", TieuDe = "T", NoiDungEmail = "N" });
                Assert.Equal("Gửi email không thành công", kiemKho.GhiChu);
                Assert.Empty(Mails());
                // Called directly with an empty recipient array, the method sends the mail to the
                // admin address.
                Assert.Equal("Gửi email thành công", kiemKho.TaoReportVaGuiEmail("Báo cáo tồn kho", new[] { kiemKho }, "a.pdf", "T", new string[0], "N"));
                Assert.Equal("admin@mail.example", Header(Mails().Single(), "To"));
            }
        }

        [Fact]
        public void GuiBaoCaoToiSlackPostsOneMessage()
        {
            using (var app = new TestApp())
            {
                // A fresh GUID in the title singles out this message among any the receiver
                // already stores.
                string title = "Báo cáo " + Guid.NewGuid();
                app.Create<DanhMucRuou>().GuiBaoCaoToiSlack("http://127.0.0.1:8702/services/report", "Tồn kho cuối ngày", title,
                    new List<SlackField> { new SlackField { Title = "Chivas", Value = "5 chai" } });
                JObject attachment = Slack(a => (string)a["title"] == title).Single();
                Assert.Equal("Tồn kho cuối ngày", (string)attachment["text"]);
                Assert.Equal("User: owner", (string)attachment["author_name"]);
                Assert.Equal("5 chai", (string)attachment["fields"][0]["value"]);
                // The footer carries the module assembly's version followed by a space.
                Assert.Contains("version " + typeof(RENTEVELModule).Assembly.GetName().Version + " ", (string)attachment["footer"]);
            }
        }

        [Fact]
        public void AwsCreatesThenUpdatesItemAndIntakePushesFigures()
        {
            using (var app = new TestApp())
            {
                string id = "W-" + Guid.NewGuid();
                var wine = app.Create<DanhMucRuou>(w => { w.MaRuou = id; w.TenRuou = "Chivas 18"; });
                // The card's remaining whole bottles are set directly, with no deposit details
                // behind them.
                app.Create<QuanLyRuouGui>(c => { c.SoTheRuou = "T1"; c.TenRuou = wine; c.SoChaiNguyenConLai = 2; });
                app.Run(wine, "AWS");
                var item = Item(id);
                Assert.Equal(new[] { wine.Oid.ToString(), "Evvoro", "Chivas 18" }, new[] { item["Oid"].S, item["tenbar"].S, item["tenruou"].S });
                // With no intake the shop stock is 0; stock on deposit is 2, and the total is
                // their sum, 0 + 2 = 2.
                Assert.Equal(new[] { "0", "2", "2" }, new[] { item["tonkhoquan"].N, item["tonkhogui"].N, item["tonkho"].N });

                using (var client = Dynamo())
                {
                    // An attribute written straight into DynamoDB, which the assert below finds
                    // still there after the next push.
                    client.UpdateItem(new UpdateItemRequest("HAN-DanhMucRuou", Key(id), new Dictionary<string, AttributeValueUpdate> { { "note", new AttributeValueUpdate(new AttributeValue("kept"), AttributeAction.PUT) } }));
                }
                app.Create<NhapKhoRuou>(n => { n.TenRuou = wine; n.SoLuong = 5; });
                // Saving the intake pushes new figures without running the action, because this
                // wine has a MaRuou: 5 in the shop plus 2 on deposit gives 7.
                app.ObjectSpace.CommitChanges();
                item = Item(id);
                Assert.Equal(new[] { "5", "2", "7" }, new[] { item["tonkhoquan"].N, item["tonkhogui"].N, item["tonkho"].N });
                Assert.Equal("kept", item["note"].S);

                // A sale moved to another wine refreshes the figures of both.
                string otherId = "W-" + Guid.NewGuid();
                var other = app.Create<DanhMucRuou>(w => { w.MaRuou = otherId; w.TenRuou = "Chivas 12"; });
                var sale = app.Create<QuanLyBanRuou>(s => { s.TenRuou = wine; s.SoLuong = 1; });
                app.ObjectSpace.CommitChanges();
                Assert.Equal("4", Item(id)["tonkhoquan"].N);
                sale.TenRuou = other;
                app.ObjectSpace.CommitChanges();
                // Moving the sale returns the first wine to 5 and leaves the second, which has no
                // intake, at 0 − 1 = −1.
                Assert.Equal("5", Item(id)["tonkhoquan"].N);
                Assert.Equal("-1", Item(otherId)["tonkhoquan"].N);
            }
        }

        [Fact]
        public void AwsErrorGoesToDebugWebhook()
        {
            using (var app = new TestApp())
            {
                string name = "Rượu " + Guid.NewGuid();
                var wine = app.Create<DanhMucRuou>(w => { w.MaRuou = "W-1"; w.TenRuou = name; });
                KeyValueConfigurationElement url = Setting("DynamoDBServiceUrl");
                string saved = url.Value;
                try
                {
                    // Nothing answers on this port, so the push fails; the finally block restores
                    // the URL so later tests reach the real stub.
                    url.Value = "http://127.0.0.1:1";
                    app.Run(wine, "AWS");
                }
                finally
                {
                    url.Value = saved;
                }
                // The error is posted with text ending in the wine's name; the NotEqual below
                // shows that more text comes before the name.
                JObject attachment = Slack(a => ((string)a["text"]).EndsWith("\n Tên rượu: " + name)).Single();
                Assert.Equal(":mega:Lỗi khi update thông tin lên DynamoDB từ module \"Danh mục rượu\"", (string)attachment["title"]);
                Assert.NotEqual("\n Tên rượu: " + name, (string)attachment["text"]);
            }
        }

        [Fact]
        public void ImportSoQuyCreatesThenUpdatesItemsBySoThuTu()
        {
            // A unique id names the CSV file, so this test's sheet is kept apart from any others.
            string id = "test-" + Guid.NewGuid().ToString("N");
            var root = new DirectoryInfo(Directory.GetCurrentDirectory());
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs/google-sheets/data"))) root = root.Parent;
            string file = Path.Combine(root.FullName, "stubs/google-sheets/data", id + ".csv");
            try
            {
                // Rows without a number in the first cell (a heading, a blank first cell, an empty row) are skipped.
                File.WriteAllText(file, "SoThuTu\nSTT,Tên quán\n1,Evvoro,TK001,02/03/2024,Thu bán rượu,2500000,1,Đá Sạch,Bán hàng\n,Evvoro,TK001,02/03/2024,Bỏ qua,1,1\n\n2,Evvoro,TK002,03/03/2024,Chi mua đá,350000,2\n");
                using (var app = new TestApp())
                {
                    var importer = app.Create<GoogleDocsImporter>(i => i.DocFileID = id);
                    app.Run(importer, "Import Sổ quỹ");
                    Assert.Equal(new[] { 1, 2 }, importer.GoogleDocsImporterItems.Select(i => i.SoThuTu).OrderBy(n => n));
                    var first = importer.GoogleDocsImporterItems.Single(i => i.SoThuTu == 1);
                    Assert.Equal(new[] { "Evvoro", "TK001", "02/03/2024", "Thu bán rượu", "2500000", "1", "Đá Sạch", "Bán hàng" },
                        new[] { first.TenQuan, first.SoTaiKhoan, first.ThoiGianThucHien, first.NoiDung, first.SoTien, first.PhanLoai, first.NhaCungCapStr, first.HoatDongKinhDoanhStr });

                    // Row 2 comes back with its trailing cells empty (left out by the API): it keeps its values.
                    File.WriteAllText(file, "SoThuTu\n1,Quán B,TK009,04/03/2024,Nội dung mới,100,2,Đá Sạch,Mua hàng\nTổng,,,\n2,Evvoro\n3,Evvoro,TK001,05/03/2024,Thu,5,1,Điện lực,Chi phí\n");
                    app.Run(importer, "Import Sổ quỹ");
                    Assert.Equal(new[] { 1, 2, 3 }, importer.GoogleDocsImporterItems.Select(i => i.SoThuTu).OrderBy(n => n));
                    // Rows are matched by SoThuTu, so the second import updates the same item for
                    // row 1 instead of adding another.
                    Assert.Same(first, importer.GoogleDocsImporterItems.Single(i => i.SoThuTu == 1));
                    Assert.Equal(new[] { "Quán B", "TK009", "04/03/2024", "Nội dung mới", "100", "2", "Đá Sạch", "Mua hàng" },
                        new[] { first.TenQuan, first.SoTaiKhoan, first.ThoiGianThucHien, first.NoiDung, first.SoTien, first.PhanLoai, first.NhaCungCapStr, first.HoatDongKinhDoanhStr });
                    // Row 2 has only two cells this time and keeps the account from the first
                    // import; the totals row is skipped and row 3 is added.
                    Assert.Equal("TK002", importer.GoogleDocsImporterItems.Single(i => i.SoThuTu == 2).SoTaiKhoan);
                    var third = importer.GoogleDocsImporterItems.Single(i => i.SoThuTu == 3);
                    Assert.Equal(new[] { "Điện lực", "Chi phí" }, new[] { third.NhaCungCapStr, third.HoatDongKinhDoanhStr });
                }
            }
            finally
            {
                // The CSV is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void DongBoTatCaFillsCashBookOnce()
        {
            // The sync creates one cash-book entry per imported item, matching the account by
            // SoTaiKhoan and the shop by TenQuan, and reads dates as day/month/year.
            using (var app = new TestApp())
            {
                var account = app.Create<DanhSachTaiKhoan>(a => a.SoTaiKhoan = "TK001");
                var shop = app.Create<DanhSachQuan>(q => q.TenQuan = "Evvoro");
                var importer = app.Create<GoogleDocsImporter>(i => i.DocFileID = "so-quy");
                var paid = app.Create<GoogleDocsImporterItems>(i => { i.GoogleDocsImporter = importer; i.TenQuan = "Evvoro"; i.SoTaiKhoan = "TK001"; i.ThoiGianThucHien = "02/03/2024"; i.SoTien = "2500000"; i.PhanLoai = "1"; i.NoiDung = "Thu"; });
                // A date that does not exist, and an empty one, both become DateTime.MinValue,
                // while the amount is still read.
                var badDate = app.Create<GoogleDocsImporterItems>(i => { i.GoogleDocsImporter = importer; i.ThoiGianThucHien = "31/02/2024"; i.SoTien = "7"; });
                // An amount that is not a number becomes 0, and kind "2" maps to Chi, as "1" maps
                // to Thu above.
                var blank = app.Create<GoogleDocsImporterItems>(i => { i.GoogleDocsImporter = importer; i.ThoiGianThucHien = ""; i.SoTien = "abc"; i.PhanLoai = "2"; });
                app.Run(importer, "Đồng bộ tất cả");
                NhatKyThuChi entry = paid.NhatKyThuChi;
                Assert.Equal(new DateTime(2024, 3, 2), entry.ThoiGianThucHien);
                Assert.Equal(2500000m, entry.SoTien);
                Assert.Same(account, entry.SoTaiKhoan);
                Assert.Same(shop, entry.TenQuan);
                Assert.Equal(PhanLoaiThuChi.Thu, entry.PhanLoai);
                Assert.Equal("Thu", entry.NoiDung);
                Assert.Equal(DateTime.MinValue, blank.NhatKyThuChi.ThoiGianThucHien);
                Assert.Equal(0m, blank.NhatKyThuChi.SoTien);
                Assert.Equal(PhanLoaiThuChi.Chi, blank.NhatKyThuChi.PhanLoai);
                Assert.Equal(DateTime.MinValue, badDate.NhatKyThuChi.ThoiGianThucHien);
                Assert.Equal(7m, badDate.NhatKyThuChi.SoTien);

                paid.SoTien = "100";
                paid.PhanLoai = "0";
                // Running the sync again updates the entry already linked to the item; kind "0"
                // maps to None.
                app.Run(importer, "Đồng bộ tất cả");
                Assert.Same(entry, paid.NhatKyThuChi);
                Assert.Equal(100m, entry.SoTien);
                Assert.Equal(PhanLoaiThuChi.None, entry.PhanLoai);
                // A fresh object space sees exactly three saved entries, one per item, after both
                // runs.
                Assert.Equal(3, app.Application.CreateObjectSpace().GetObjects<NhatKyThuChi>(null).Count);
            }
        }
    }
}
