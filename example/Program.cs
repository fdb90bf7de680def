/*
 * The module's example start. XAF, the host that loads RENTEVELModule, is not served here, so this program
 * does the host's part: it builds the application with the module and CustomAuthentication, sets it up
 * (database update), logs a user of the Cognito stand-in's list on, then creates a wine, an intake, a deposit
 * card with its details and a return, runs the module's own actions on them and prints what they computed.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.Importers;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;

namespace RENTEVEL.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            var application = new XafApplication();
            application.Modules.Add(new RENTEVELModule());
            application.Security = new SecurityStrategyComplex(typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), new CustomAuthentication());
            application.Setup();

            // The first command-line argument is the user name and the second is the password, and
            // each falls back to a demo value. The pair must be in the user list for Logon to
            // succeed.
            var logon = (AuthenticationStandardLogonParameters)application.Security.Authentication.LogonParameters;
            logon.UserName = args.Length > 0 ? args[0] : "demo";
            logon.Password = args.Length > 1 ? args[1] : "demo-pass-1";
            application.Logon();
            Console.WriteLine("Đăng nhập: " + SecuritySystem.CurrentUserName);

            // A single object space holds every object created below, and each CommitChanges saves
            // everything created in it up to that point.
            IObjectSpace objectSpace = application.CreateObjectSpace();
            var ruou = objectSpace.CreateObject<DanhMucRuou>();
            ruou.MaRuou = "CHIVAS18";
            ruou.TenRuou = "Chivas 18";
            ruou.HanGui = 90;
            var nhap = objectSpace.CreateObject<NhapKhoRuou>();
            nhap.TenRuou = ruou;
            nhap.SoLuong = 12;
            nhap.NgayNhapKho = DateTime.Today;
            var the = objectSpace.CreateObject<QuanLyRuouGui>();
            the.SoTheRuou = "T-001";
            the.TenKhachHang = "Anh Minh";
            the.TenRuou = ruou;
            the.NgayMoThe = DateTime.Today;
            var gui1 = objectSpace.CreateObject<ChiTietGuiRuou>();
            gui1.SoTheRuou = the;
            gui1.SoLuong = 2;
            var gui2 = objectSpace.CreateObject<ChiTietGuiRuou>();
            gui2.SoTheRuou = the;
            // Quantities may be fractional, so the two deposit details of card T-001 add up to
            // 3.5.
            gui2.SoLuong = 1.5;
            // The card and its details are saved before the return is created, and the return is
            // then saved in a second commit, against a detail that is already stored.
            objectSpace.CommitChanges();
            var tra = objectSpace.CreateObject<QuanLyLayRuou>();
            tra.ChiTietGuiRuou = gui1;
            tra.SoLuong = 1;
            objectSpace.CommitChanges();

            Run(application, objectSpace, the, "Cập nhật gửi/trả");
            Console.WriteLine($"Thẻ {the.SoTheRuou}: gửi {the.SoLuong}, còn lại {the.SoLuongConLai}, chai nguyên còn lại {the.SoChaiNguyenConLai}, hết hạn {the.NgayHetHan:dd/MM/yyyy} ({the.TrangThai})");

            // This action takes a parameter object, so it does not go through Run. Its DoExecute
            // is given the filled-in DoiRuou, which exchanges 1 of gui2's 1.5 and gives the
            // customer 1 of the same wine.
            var doi = (ObjectMethodAction)application.CreateDetailView(objectSpace, gui2).FindAction("Đổi rượu");
            var doiRuou = (DoiRuou)doi.CreateParameterObject();
            doiRuou.SoLuongRuouDoi = 1;
            doiRuou.TenRuouKhachNhan = ruou;
            doiRuou.SoLuongKhachNhan = 1;
            doiRuou.GhiChu = "Khách đổi sang chai khác";
            doi.DoExecute(doiRuou);
            Console.WriteLine($"Đổi rượu: chi tiết gửi còn {gui2.SoLuongConLai}");

            Run(application, objectSpace, ruou, "XNT");
            Console.WriteLine($"Rượu {ruou.TenRuou}: nhập {ruou.TongNhapKho}, bán {ruou.TongDaBan}, tồn bán {ruou.TonKhoBan}, tồn gửi {ruou.TonKhoGui}, tồn thực tế {ruou.TonThucTe}");
            Run(application, objectSpace, ruou, "AWS");
            Console.WriteLine("Đã đẩy tồn kho lên DynamoDB: " + ruou.MaRuou);

            var quan = objectSpace.CreateObject<DanhSachQuan>();
            quan.MaQuan = 1;
            quan.TenQuan = "Evvoro";
            var taiKhoan = objectSpace.CreateObject<DanhSachTaiKhoan>();
            taiKhoan.SoTaiKhoan = "TK001";
            var importer = objectSpace.CreateObject<GoogleDocsImporter>();
            importer.DocFileID = "so-quy-mau";
            // The shop, the account and the importer, with its DocFileID, are committed before any
            // of their actions run. The actions then run in a fixed order: import, sync all, then
            // the account's balance update.
            objectSpace.CommitChanges();
            Run(application, objectSpace, importer, "Import Sổ quỹ");
            Run(application, objectSpace, importer, "Đồng bộ tất cả");
            Run(application, objectSpace, taiKhoan, "Cập nhật số tồn");
            Console.WriteLine($"Sổ quỹ: {importer.GoogleDocsImporterItems.Count} dòng; tài khoản {taiKhoan.SoTaiKhoan}: thu {taiKhoan.TongThu}, chi {taiKhoan.TongChi}, tồn {taiKhoan.Ton}");

            application.Logoff();
        }

        /// <summary>
        /// Runs an action that takes no parameter object. Each call builds a fresh detail view of
        /// the target in the given object space and looks up the action by its exact caption. If
        /// FindAction returns null for an unknown caption, the call to DoExecute throws
        /// NullReferenceException.
        /// </summary>
        static void Run(XafApplication application, IObjectSpace objectSpace, object target, string caption)
        {
            ((ObjectMethodAction)application.CreateDetailView(objectSpace, target).FindAction(caption)).DoExecute();
        }
    }
}
