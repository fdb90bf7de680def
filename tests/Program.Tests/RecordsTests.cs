/*
 * Checks that plain persistent records survive a save, edit and second save and can be found by
 * value from a second object space. It also checks two sums and one derived field: a purchase
 * invoice total recomputed from its items on save, an account balance recounted by an action, and
 * a code built from an entry's timestamp.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.Items;
using RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using RENTEVEL.Module.BusinessObjects.ThietLap;
using Xunit;

namespace Program.Tests
{
    public class RecordsTests
    {
        /// <summary>
        /// Sets the named member through SetMemberValue, commits, changes it and commits again; a
        /// second object space must then find the record by the edited value and not by the first
        /// one. The property name is written into the criteria text, while the values are passed as
        /// parameters.
        /// </summary>
        static void Check<T>(TestApp app, string property, object first, object edited) where T : PersistentBase
        {
            var record = app.ObjectSpace.CreateObject<T>();
            record.SetMemberValue(property, first);
            app.ObjectSpace.CommitChanges();
            record.SetMemberValue(property, edited);
            app.ObjectSpace.CommitChanges();
            IObjectSpace objectSpace = app.Application.CreateObjectSpace();
            Assert.Same(record, objectSpace.FindObject<T>(CriteriaOperator.Parse($"[{property}] = ?", edited)));
            Assert.Null(objectSpace.FindObject<T>(CriteriaOperator.Parse($"[{property}] = ?", first)));
        }

        [Fact]
        public void PlainRecordsAreCreatedEditedAndFound()
        {
            using (var app = new TestApp())
            {
                // The pairs cover int, string, decimal, double and enum members, one property per
                // record type.
                Check<DanhSachQuan>(app, "MaQuan", 1, 2);
                Check<DanhSachTaiKhoan>(app, "SoTaiKhoan", "01", "02");
                Check<HoatDongKinhDoanh>(app, "TenHoatDong", "a", "b");
                Check<NhaCungCap>(app, "MaNhaCungCap", "a", "b");
                Check<KhachHang>(app, "MaKhachHang", "a", "b");
                Check<DanhSachHangHoa>(app, "TenHangHoa", "a", "b");
                Check<PhanLoaiHangHoa>(app, "TenPhanLoai", "a", "b");
                Check<HoaDonBanHang>(app, "SoTien", 1m, 2m);
                Check<LoaiRuou>(app, "SoNgayGui", 1.0, 2.0);
                Check<NhatKyDieuChinh>(app, "LoaiDieuChinh", LoaiDieuChinh.Tang, LoaiDieuChinh.Giam);
                Check<TraCuuLichSuGuiTraRuou>(app, "SoTheRuou", "a", "b");
                // Null criteria returns whatever record FindObject reaches first; Check has just
                // made one product and one category in this test.
                var product = app.ObjectSpace.FindObject<DanhSachHangHoa>(null);
                product.PhanLoaiHangHoa = app.ObjectSpace.FindObject<PhanLoaiHangHoa>(null);
                app.ObjectSpace.CommitChanges();
                // The criteria follow the reference path to the category name, which Check left as
                // the edited value "b".
                Assert.Same(product, app.Application.CreateObjectSpace().FindObject<DanhSachHangHoa>(CriteriaOperator.Parse("[PhanLoaiHangHoa.TenPhanLoai] = ?", "b")));
            }
        }

        [Fact]
        public void PurchaseInvoiceTotalsItsItemsOnSave()
        {
            // Items give 2 × 1000 + 1.5 × 100 = 2150, which replaces the starting amount of 1; the
            // invoice with no items keeps its 500.
            using (var app = new TestApp())
            {
                var invoice = app.Create<HoaDonMuaHang>(h => h.SoTien = 1);
                var empty = app.Create<HoaDonMuaHang>(h => h.SoTien = 500);
                app.Create<HoaDonMuaHangItems>(i => { i.MaHoaDon = invoice; i.SoLuong = 2; i.DonGia = 1000; });
                app.Create<HoaDonMuaHangItems>(i => { i.MaHoaDon = invoice; i.SoLuong = 1.5; i.DonGia = 100; });
                app.ObjectSpace.CommitChanges();
                Assert.Equal(2150m, invoice.SoTien);
                Assert.Equal(500m, empty.SoTien);
            }
        }

        [Fact]
        public void AccountBalanceSumsIncomeAndSpendingByKind()
        {
            // Opening balance 100 plus income 50 + 20 less spending 30 gives 140; the entry of
            // kind None (999) counts toward neither total.
            using (var app = new TestApp())
            {
                var account = app.Create<DanhSachTaiKhoan>(t => { t.SoTaiKhoan = "01"; t.SoDuDau = 100; });
                void Entry(PhanLoaiThuChi kind, decimal amount) =>
                    app.Create<NhatKyThuChi>(n => { n.SoTaiKhoan = account; n.PhanLoai = kind; n.SoTien = amount; });
                Entry(PhanLoaiThuChi.Thu, 50);
                Entry(PhanLoaiThuChi.Thu, 20);
                Entry(PhanLoaiThuChi.Chi, 30);
                Entry(PhanLoaiThuChi.None, 999);
                app.Run(account, "Cập nhật số tồn");
                Assert.Equal(new[] { 70m, 30m, 140m }, new[] { account.TongThu, account.TongChi, account.Ton });

                // Until a time is set the code is a fixed text; once set it becomes year, month,
                // day, hour, minute and second as zero-padded digits.
                var entry = app.Create<NhatKyThuChi>();
                Assert.Equal("chưa xác định", entry.MaDoiTuong);
                entry.ThoiGianThucHien = new DateTime(2020, 9, 1, 13, 5, 7);
                Assert.Equal("20200901130507", entry.MaDoiTuong);
            }
        }
    }
}
