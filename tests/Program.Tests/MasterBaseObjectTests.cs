/*
 * Checks behaviour the business objects share, mostly on the shop record DanhSachQuan. This covers
 * stamping the owner, creator and time on creation, the Ultimate-only actions that protect,
 * unprotect, restore and change owner, the per-object audit trail, RoundUp, and who may delete
 * what. It also checks that the KhongXoa rules keep records that still have details, and that
 * unique and required-field rules refuse a save. As the assertions show, TestApp() starts logged
 * on as owner and TestApp(null) with nobody.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.Importers;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using Xunit;

namespace Program.Tests
{
    public class MasterBaseObjectTests
    {
        static PermissionPolicyUser User(TestApp app, string name) =>
            app.ObjectSpace.FindObject<PermissionPolicyUser>(CriteriaOperator.Parse("[UserName] = ?", name));

        /// <summary>
        /// Shop n has MaQuan n and TenQuan "Q" + n, so the audit test's old name is Q1.
        /// </summary>
        static DanhSachQuan Shop(TestApp app, int code) => app.Create<DanhSachQuan>(q => { q.MaQuan = code; q.TenQuan = "Q" + code; });

        static DanhSachQuan FindShop(IObjectSpace objectSpace, int code) =>
            objectSpace.FindObject<DanhSachQuan>(CriteriaOperator.Parse("[MaQuan] = ?", code));

        [Fact]
        public void CreationStampsOwnerCreatorAndTime()
        {
            using (var app = new TestApp())
            {
                // The time is taken before creation so that CreatedAt, in UTC, can be bounded.
                DateTime before = DateTime.UtcNow;
                var shop = Shop(app, 1);
                Assert.Same(User(app, "owner"), shop.ObjectOwner);
                Assert.Equal("owner", shop.CreatedBy);
                Assert.InRange(shop.CreatedAt, before, DateTime.UtcNow);
                // ThoiGianTao is CreatedAt shifted by seven hours.
                Assert.Equal(shop.CreatedAt.AddHours(7), shop.ThoiGianTao);
                // An object made on a bare Session, outside the app, has no creator name, yet its
                // CreatedAt is still set.
                var bare = new DanhSachQuan(new Session());
                Assert.Null(bare.CreatedBy);
                Assert.NotEqual(default(DateTime), bare.CreatedAt);
            }
            using (var app = new TestApp(null))
            {
                // With nobody logged on there is no owner, and CreatedAt keeps its default.
                var shop = Shop(app, 1);
                Assert.Null(shop.ObjectOwner);
                Assert.Equal(default(DateTime), shop.CreatedAt);
            }
        }

        [Fact]
        public void UltimateProtectsRestoresAndChangesOwner()
        {
            using (var app = new TestApp())
            {
                var shop = Shop(app, 1);
                app.ObjectSpace.CommitChanges();
                // The shop is saved first. Before the Ultimate role is granted, Bảo mật is
                // inactive.
                Assert.False(app.Action(shop, "Bảo mật").Active);
                app.AddRole("owner", "Ultimate");

                app.Run(shop, "Bảo mật");
                Assert.True(shop.Protection);
                app.Run(shop, "Huỷ bảo mật");
                Assert.False(shop.Protection);
                // Each toggle adds an audit entry for Protection, in order: True, then False.
                Assert.Equal(new[] { "True", "False" }, shop.AuditTrail.Where(a => a.PropertyName == "Protection").Select(a => a.NewValue));

                app.ObjectSpace.Delete(shop);
                app.ObjectSpace.CommitChanges();
                Assert.Null(FindShop(app.ObjectSpace, 1));
                // After a committed delete the shop cannot be found. Phục hồi restores it, and
                // Assert.Same shows that a fresh object space returns the same instance.
                app.Run(shop, "Phục hồi");
                Assert.Same(shop, FindShop(app.Application.CreateObjectSpace(), 1));

                var action = app.Action(shop, "Thay đổi chủ sở hữu");
                // The change-owner action takes an ObjectOwnerChange that names the new owner.
                var change = (ObjectOwnerChange)action.CreateParameterObject();
                change.ObjectOwner = User(app, "User");
                action.DoExecute(change);
                Assert.Same(User(app, "User"), shop.ObjectOwner);
            }
        }

        [Fact]
        public void AuditTrailListsCreationAndChangesOfThatObject()
        {
            using (var app = new TestApp())
            {
                var shop = Shop(app, 1);
                // A second shop shows that the trail holds only this shop's entries.
                Shop(app, 2);
                app.ObjectSpace.CommitChanges();
                shop.TenQuan = "Mới";
                app.ObjectSpace.CommitChanges();
                Assert.Equal(new[] { "ObjectCreated", "ObjectChanged" }, shop.AuditTrail.Select(a => a.OperationType));
                var change = shop.AuditTrail.Last();
                // The change entry records the property, the old and new values, and the logged-on
                // user.
                Assert.Equal(new[] { "TenQuan", "Q1", "Mới", "owner" }, new[] { change.PropertyName, change.OldValue, change.NewValue, change.UserName });
            }
        }

        [Fact]
        public void RoundUpGoesTowardPositiveInfinity()
        {
            using (var app = new TestApp())
            {
                var shop = Shop(app, 1);
                // Rounds to the given decimals toward positive infinity: 2.341 goes up to 2.35,
                // and -2.349 goes up to -2.34.
                Assert.Equal(2.35, shop.RoundUp(2.341, 2));
                Assert.Equal(-2.34, shop.RoundUp(-2.349, 2));
            }
        }

        [Fact]
        public void DontDeleteObjectLetsOwnerOfUnprotectedObjectOrTheTwoRolesDelete()
        {
            using (var app = new TestApp())
            {
                var mine = Shop(app, 1);
                var locked = Shop(app, 2);
                var theirs = Shop(app, 3);
                locked.Protection = true;
                app.ObjectSpace.CommitChanges();
                // The owner may delete an unprotected shop of their own but not a protected one.
                // The refusal is a ValidationException thrown by Delete itself, before any commit.
                app.ObjectSpace.Delete(mine);
                string message = Assert.Throws<ValidationException>(() => app.ObjectSpace.Delete(locked)).Message;
                Assert.Contains("DontDeleteObject: Không được quyền xoá đối tượng này!", message);
                // Logged on as other, deleting a shop that owner holds is refused as well, so
                // after the commit only shops 2 and 3 remain.
                app.LogOn("other", "other-pass");
                Assert.Throws<ValidationException>(() => app.ObjectSpace.Delete(theirs));
                app.ObjectSpace.CommitChanges();
                Assert.Equal(new[] { 2, 3 }, app.ObjectSpace.GetObjects<DanhSachQuan>(null).Select(q => q.MaQuan).OrderBy(c => c));

                // The Quản lý dữ liệu role lets other delete even the protected shop, and Ultimate
                // lets boss delete a shop owned by someone else.
                app.AddRole("other", "Quản lý dữ liệu");
                app.ObjectSpace.Delete(locked);
                app.LogOn("boss", "boss-pass");
                app.AddRole("boss", "Ultimate");
                app.ObjectSpace.Delete(theirs);
                app.ObjectSpace.CommitChanges();
                Assert.Empty(app.ObjectSpace.GetObjects<DanhSachQuan>(null));
            }
        }

        [Fact]
        public void KhongXoaRulesKeepRecordsThatHaveDetails()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                var card = QuanLyRuouTests.Card(app, wine);
                var deposit = QuanLyRuouTests.Deposit(app, card, 2);
                app.Create<QuanLyLayRuou>(r => { r.ChiTietGuiRuou = deposit; r.SoLuong = 1; });
                var period = app.Create<KiemKho>(k => { k.TuNgay = DateTime.Today; k.DenNgay = DateTime.Today; });
                app.Create<KiemKhoRuou>(l => l.MaKiemKho = period);
                app.ObjectSpace.CommitChanges();
                // Each pair is a record that has details and the rule that must appear in the
                // refusal message.
                foreach (var (target, rule) in new (object, string)[] { (card, "KhongXoa-QuanLyRuouGui-co-ChiTietGuiRuou"),
                    (deposit, "KhongXoa-ChiTietGuiRuou-co-QuanLyLayRuou"), (period, "KhongXoa-KiemKho-co-KiemKhoRuou") })
                {
                    Assert.Contains(rule, Assert.Throws<ValidationException>(() => app.ObjectSpace.Delete(target)).Message);
                }
                // Committing after the refusals leaves every record and link in place.
                app.ObjectSpace.CommitChanges();
                Assert.Same(deposit, card.ChiTietGuiRuou.Single());
                Assert.Single(period.KiemKhoRuou);
                Assert.Single(deposit.QuanLyLayRuou);
            }
        }

        /// <summary>
        /// Creates and fills a T in its own object space, expects the commit to fail with a message
        /// naming the rule, then counts T in a fresh object space to show nothing was stored. The
        /// separate object space keeps the failed object out of app.ObjectSpace.
        /// </summary>
        static void Refused<T>(TestApp app, string rule, Action<T> fill)
        {
            IObjectSpace objectSpace = app.Application.CreateObjectSpace();
            int stored = objectSpace.GetObjects<T>(null).Count;
            fill(objectSpace.CreateObject<T>());
            Assert.Contains(rule, Assert.Throws<ValidationException>(() => objectSpace.CommitChanges()).Message);
            Assert.Equal(stored, app.Application.CreateObjectSpace().GetObjects<T>(null).Count);
        }

        [Fact]
        public void UniqueAndRequiredRulesRefuseTheSave()
        {
            using (var app = new TestApp())
            {
                // The card and shop 1 saved here are the existing values that the unique rules
                // compare against, so the first check relies on this card having number T1.
                QuanLyRuouTests.Card(app, null);
                Shop(app, 1);
                app.ObjectSpace.CommitChanges();
                Refused<QuanLyRuouGui>(app, "RuleUniqueValue for QuanLyRuouGui.SoTheRuou", c => c.SoTheRuou = "T1");
                Refused<DanhSachQuan>(app, "RuleUniqueValue for DanhSachQuan.MaQuan", q => q.MaQuan = 1);
                // The required-field cases leave the named property empty and fill some other
                // property.
                Refused<QuanLyRuouGui>(app, "RuleRequiredField for QuanLyRuouGui.SoTheRuou", c => c.TenKhachHang = "An");
                Refused<KiemKho>(app, "RuleRequiredField for KiemKho.TuNgay", k => k.GhiChu = "x");
                Refused<GoogleDocsImporter>(app, "RuleRequiredField for GoogleDocsImporter.DocFileID", g => g.Note = "x");
            }
        }
    }
}
