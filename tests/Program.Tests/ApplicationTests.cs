/*
 * Drives the application through TestApp, which can start logged on as a named user or with
 * nobody. The tests cover logon, the logon window's sign-up action, a controller that recomputes a
 * card on refresh, actions gated by the Ultimate role, the parameter objects that actions create,
 * and an action that commits its object. Each test disposes its TestApp, and the first test checks
 * that disposing clears the current user.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using RENTEVEL.Module.Controllers;
using Xunit;

namespace Program.Tests
{
    public class ApplicationTests
    {
        /// <summary>
        /// Looks a user up by name with a parameterized criterion and gives null when there is
        /// none.
        /// </summary>
        static PermissionPolicyUser User(IObjectSpace objectSpace, string name) => objectSpace.FindObject<PermissionPolicyUser>(CriteriaOperator.Parse("[UserName] = ?", name));

        [Fact]
        public void LogonMakesListedUserCurrentWithDefaultRole()
        {
            // Constructed with a name, the app is logged on as that user, who has exactly one
            // role, Default.
            using (var app = new TestApp("owner"))
            {
                PermissionPolicyUser user = User(app.ObjectSpace, "owner");
                Assert.Equal(user.Oid, SecuritySystem.CurrentUserId);
                Assert.Equal("owner", SecuritySystem.CurrentUserName);
                Assert.Equal("Default", user.Roles.Single().Name);
                // Once logon is done, the logon parameters hold an empty password.
                Assert.Equal("", ((AuthenticationStandardLogonParameters)app.Application.Security.Authentication.LogonParameters).Password);
                // Logging on again with a password must neither add a second owner record nor
                // change the current user id.
                app.LogOn("owner", "owner-pass");
                Assert.Single(app.ObjectSpace.GetObjects<PermissionPolicyUser>(CriteriaOperator.Parse("[UserName] = 'owner'")));
                Assert.Equal(user.Oid, SecuritySystem.CurrentUserId);
            }
            // Disposing the app leaves no current user: the id is null and the name is empty.
            Assert.Null(SecuritySystem.CurrentUserId);
            Assert.Equal("", SecuritySystem.CurrentUserName);
        }

        [Fact]
        public void WrongPasswordOrUnknownUserIsRefused()
        {
            // Built with null, so nobody is logged on.
            using (var app = new TestApp(null))
            {
                // There are two cases, a wrong password for owner and a name that is not
                // registered. Both give the same message, and neither leaves a user record or a
                // current user.
                foreach (var pair in new[] { new[] { "owner", "boss-pass" }, new[] { "nobody", "nobody-pass" } })
                {
                    var e = Assert.Throws<AuthenticationException>(() => app.LogOn(pair[0], pair[1]));
                    Assert.Equal("User Or Password mismatch.", e.Message);
                    Assert.Null(User(app.ObjectSpace, pair[0]));
                    Assert.Null(SecuritySystem.CurrentUser);
                }
            }
        }

        [Fact]
        public void LogonWindowOffersSignUp()
        {
            using (var app = new TestApp(null))
            {
                DetailView view = app.Application.ShowLogonWindow();
                Assert.IsType<AuthenticationStandardLogonParameters>(view.CurrentObject);
                Assert.Contains(view.Controllers, c => c is LogonWindowViewController);
                var signUp = (SimpleAction)view.FindAction("Đăng ký");
                Assert.True(signUp.Active);
                // No URL handler under Mono here: the handler is reached and Process.Start refuses the web address.
                var e = Assert.Throws<Win32Exception>(() => signUp.DoExecute());
                Assert.Contains("dangKyAction_Execute", e.StackTrace);
            }
        }

        [Fact]
        public void CardViewRefreshRecomputesCard()
        {
            using (var app = new TestApp())
            {
                // Two deposits, of 2.5 and 1, on card T1.
                var card = app.Create<QuanLyRuouGui>(c => c.SoTheRuou = "T1");
                app.Create<ChiTietGuiRuou>(d => { d.SoTheRuou = card; d.SoLuong = 2.5; });
                app.Create<ChiTietGuiRuou>(d => { d.SoTheRuou = card; d.SoLuong = 1; });
                DetailView view = app.Application.CreateDetailView(app.ObjectSpace, card);
                Assert.Contains(view.Controllers, c => c is QuanLyRuouGuiViewController);
                // The remaining amount stays 0 until the object space is refreshed, after which
                // the view's controller has recomputed it. The deposits give 2.5 + 1 = 3.5, of
                // which 3 are whole bottles.
                Assert.Equal(0, card.SoLuongConLai);
                app.ObjectSpace.Refresh();
                Assert.Equal(3.5, card.SoLuongConLai);
                Assert.Equal(3, card.SoChaiNguyenConLai);
            }
        }

        [Fact]
        public void UltimateActionsNeedUltimateRole()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>();
                string[] captions = { "Phục hồi", "Bảo mật", "Huỷ bảo mật", "Thay đổi chủ sở hữu" };
                foreach (string caption in captions)
                {
                    ObjectMethodAction action = app.Action(wine, caption);
                    // Without the Ultimate role, each action is inactive and executing it throws;
                    // the same ObjectOwnerChange is passed to every one of them.
                    Assert.False(action.Active);
                    Assert.Throws<InvalidOperationException>(() => action.DoExecute(new ObjectOwnerChange()));
                }
                // Protection is still false, so the refused Bảo mật action did not run.
                Assert.False(wine.Protection);
                // Granting Ultimate to the logged-on owner makes all four actions active.
                app.AddRole("owner", "Ultimate");
                Assert.All(captions, c => Assert.True(app.Action(wine, c).Active));
            }
        }

        [Fact]
        public void ActionsGetTheirParameterObjects()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "Chivas");
                var card = app.Create<QuanLyRuouGui>(c => { c.SoTheRuou = "T1"; c.TenRuou = wine; });
                var detail = app.Create<ChiTietGuiRuou>(d => { d.SoTheRuou = card; d.SoLuong = 3.5; });
                // For a deposit of 3.5, Đổi rượu offers the card's wine and at most 3, the whole
                // bottles in 3.5.
                var doiRuou = (DoiRuou)app.Action(detail, "Đổi rượu").CreateParameterObject();
                Assert.Same(wine, doiRuou.TenRuouKhachDoi);
                Assert.Equal(3, doiRuou.SoLuongRuouDoiToiDa);

                var kiemKho = app.Create<KiemKho>(k => { k.TuNgay = new DateTime(2024, 3, 1); k.DenNgay = new DateTime(2024, 3, 31); });
                // A period ending on the 31st proposes a next period that runs from the following
                // day to seven days after that.
                var ky = (ThongTinKyKiemKho)app.Action(kiemKho, "Tạo kỳ tiếp theo").CreateParameterObject();
                Assert.Equal(new DateTime(2024, 4, 1), ky.TuNgay);
                Assert.Equal(new DateTime(2024, 4, 8), ky.DenNgay);
                Assert.IsType<ObjectOwnerChange>(app.Action(kiemKho, "Thay đổi chủ sở hữu").CreateParameterObject());

                ObjectMethodAction guiEmail = app.Action(kiemKho, "Gửi email");
                // Gửi email stays inactive until XacNhanGuiEmail is set, and the change is seen
                // without refreshing anything.
                Assert.False(guiEmail.Active);
                kiemKho.XacNhanGuiEmail = true;
                Assert.True(guiEmail.Active);
                Assert.IsType<EmailGuiReport>(guiEmail.CreateParameterObject());
            }
        }

        [Fact]
        public void AutoCommitSavesTheObject()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "Macallan");
                // An intake of 6 for the still-unsaved wine.
                app.Create<NhapKhoRuou>(n => { n.TenRuou = wine; n.SoLuong = 6; });
                Assert.True(wine.IsNewObject);
                // Running XNT saves the wine. It is no longer new, and a fresh object space reads
                // it back with the 6 intake bottles in TongNhapKho.
                app.Run(wine, "XNT");
                Assert.False(wine.IsNewObject);
                var saved = app.Application.CreateObjectSpace().FindObject<DanhMucRuou>(CriteriaOperator.Parse("[TenRuou] = 'Macallan'"));
                Assert.Equal(6, saved.TongNhapKho);
            }
        }
    }
}
