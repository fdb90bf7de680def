/*
 * Checks the stock-take logic for one fixed week. A period (KiemKho) holds one line (KiemKhoRuou)
 * per wine, and each line totals the intake, sales, deposits and withdrawals dated inside the
 * period into a closing stock, which is compared with the counted stock. Helpers create the period
 * and dated intakes. The tests cover updating a whole period, updating one line, balancing a line
 * against its count, and linking a line to its period by code.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using Xunit;

namespace Program.Tests
{
    public class KiemKhoTests
    {
        /// <summary>
        /// A seven-day period; as the expected codes show, a period's code is From and then To,
        /// each written as yyMMdd.
        /// </summary>
        static readonly DateTime From = new DateTime(2020, 9, 1), To = new DateTime(2020, 9, 7);

        static KiemKho Period(TestApp app) => app.Create<KiemKho>(k => { k.TuNgay = From; k.DenNgay = To; });

        static void Intake(TestApp app, DanhMucRuou wine, double bottles, DateTime day) =>
            app.Create<NhapKhoRuou>(n => { n.TenRuou = wine; n.SoLuong = bottles; n.NgayNhapKho = day; });

        [Fact]
        public void StockTakeUpdateMakesLinePerWineThenRecountsAndNextPeriodStartsFromClosingStock()
        {
            using (var app = new TestApp())
            {
                var a = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                app.Create<DanhMucRuou>(w => w.TenRuou = "B");
                // A receives 10 bottles two days into the period. B has no moves but still gets a
                // line.
                Intake(app, a, 10, From.AddDays(2));
                var period = Period(app);
                app.ObjectSpace.CommitChanges();
                Assert.Equal("200901200907", period.MaKiemKho);

                app.Run(period, "Cập nhật XNT");
                Assert.Equal(new[] { "A", "B" }, period.KiemKhoRuou.Select(l => l.TenRuou.TenRuou).OrderBy(n => n));
                var line = period.KiemKhoRuou.Single(l => l.TenRuou == a);
                Assert.Equal(new[] { From, To }, new[] { line.TuNgay, line.DenNgay });
                Assert.Equal(10, line.TongMua);
                // Another 5 on the first day itself also counts, and rerunning the update changes
                // the existing line in place instead of adding a third.
                Intake(app, a, 5, From);
                app.Run(period, "Cập nhật XNT");
                Assert.Equal(2, period.KiemKhoRuou.Count);
                Assert.Equal(15, line.TongMua);

                // With an opening stock of 3, the next period opens with A at 3 + 15 = 18, which
                // is this period's closing stock, and again has one line per wine.
                line.TonDau = 3;
                var action = app.Action(period, "Tạo kỳ tiếp theo");
                var next = (ThongTinKyKiemKho)action.CreateParameterObject();
                // The proposed next period runs from the day after To to a week after that day.
                Assert.Equal(new[] { To.AddDays(1), To.AddDays(8) }, new[] { next.TuNgay, next.DenNgay });
                action.DoExecute(next);
                var opened = app.ObjectSpace.FindObject<KiemKho>(CriteriaOperator.Parse("[MaKiemKho] = ?", "200908200915"));
                Assert.Equal(18, opened.KiemKhoRuou.Single(l => l.TenRuou == a).TonDau);
                Assert.Equal(2, opened.KiemKhoRuou.Count);
            }
        }

        [Fact]
        public void LineUpdateCountsOnlyMovesInsideThePeriod()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                // Opening stock 5 and counted stock 12; the line is saved before any moves are
                // added.
                var line = app.Create<KiemKhoRuou>(l => { l.TenRuou = wine; l.TuNgay = From; l.DenNgay = To; l.TonDau = 5; l.TonKiemKho = 12; });
                app.ObjectSpace.CommitChanges();
                // Moves fall on both sides of the period: intake 10 inside and 7 a day after it; a
                // sale of 3 late on the last day (inside) and of 2 a minute before the first
                // (outside); a deposit of 2.5 inside and 4 after; a withdrawal of 1.5 inside and 1
                // after.
                Intake(app, wine, 10, From.AddDays(2));
                Intake(app, wine, 7, To.AddDays(1));
                app.Create<QuanLyBanRuou>(s => { s.TenRuou = wine; s.SoLuong = 3; s.NgayBan = To.AddHours(23); });
                app.Create<QuanLyBanRuou>(s => { s.TenRuou = wine; s.SoLuong = 2; s.NgayBan = From.AddMinutes(-1); });
                var card = QuanLyRuouTests.Card(app, wine);
                var inside = app.Create<ChiTietGuiRuou>(d => { d.SoTheRuou = card; d.SoLuong = 2.5; d.ThoiGianGui = From.AddDays(1); });
                app.Create<ChiTietGuiRuou>(d => { d.SoTheRuou = card; d.SoLuong = 4; d.ThoiGianGui = To.AddDays(3); });
                app.Create<QuanLyLayRuou>(r => { r.ChiTietGuiRuou = inside; r.SoLuong = 1.5; r.ThoiGianLay = From.AddDays(3); });
                app.Create<QuanLyLayRuou>(r => { r.ChiTietGuiRuou = inside; r.SoLuong = 1; r.ThoiGianLay = To.AddDays(2); });
                app.ObjectSpace.CommitChanges();
                app.Run(line, "Cập nhật XNT");
                // Only moves inside the period count, with deposits and withdrawals taken as whole
                // bottles (2.5 gives 2, 1.5 gives 1). Closing stock is 5 + 10 - 3 + 2 - 1 = 13,
                // and the balance is 13 - 12 = 1.
                Assert.Equal(new[] { 10.0, 3, 2, 1, 13, 1 }, new[] { line.TongMua, line.TongBan, line.TongGui, line.TongTra, line.TonCuoi, line.SoCanBang });
            }
        }

        [Fact]
        public void BalancingSellsSurplusRaisesOpeningForShortfallElseOnlyNotes()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                // Builds a line with the given opening and counted stock and no moves.
                KiemKhoRuou Line(double opening, double counted) =>
                    app.Create<KiemKhoRuou>(l => { l.TenRuou = wine; l.TuNgay = From; l.TonDau = opening; l.TonKiemKho = counted; });
                var surplus = Line(5, 3);
                var shortfall = Line(3, 5);
                var even = Line(4, 4);
                // Opening 5 over a count of 3 records a sale of the surplus 2, dated at From.
                // Opening 3 under a count of 5 raises the opening to 5. Equal stock changes
                // nothing and only writes a note naming the From date.
                surplus.CanBangKho();
                shortfall.CanBangKho();
                even.CanBangKho();
                // Single holds because only the surplus line produced a sale.
                var sale = wine.QuanLyBanRuou.Single();
                Assert.Equal(new object[] { 2.0, From }, new object[] { sale.SoLuong, sale.NgayBan });
                Assert.Equal("Cân bằng kho tự động - Tăng bán", surplus.GhiChu);
                Assert.Equal(new object[] { 5.0, "Cân bằng kho tự động - Tăng Tồn đầu" }, new object[] { shortfall.TonDau, shortfall.GhiChu });
                Assert.Equal(new object[] { 4.0, "Cân bằng kho tự động - Tồn kho 01/09/2020 bằng số khách gửi" }, new object[] { even.TonDau, even.GhiChu });
            }
        }

        [Fact]
        public void SummaryFindsPeriodByCodeOrMakesIt()
        {
            using (var app = new TestApp())
            {
                var period = Period(app);
                app.ObjectSpace.CommitChanges();
                // A line with the saved period's dates is linked to that same period.
                var known = app.Create<KiemKhoRuou>(l => { l.TuNgay = From; l.DenNgay = To; });
                known.TongHopKiemKhoActionMethod();
                Assert.Same(period, known.MaKiemKho);

                // Dates with no period make a new one whose code and dates come from the line.
                // After saving there are two periods, not three.
                var unknown = app.Create<KiemKhoRuou>(l => { l.TuNgay = To.AddDays(1); l.DenNgay = To.AddDays(8); });
                unknown.TongHopKiemKhoActionMethod();
                Assert.Equal(new object[] { "200908200915", To.AddDays(1), To.AddDays(8) },
                    new object[] { unknown.MaKiemKho.MaKiemKho, unknown.MaKiemKho.TuNgay, unknown.MaKiemKho.DenNgay });
                app.ObjectSpace.CommitChanges();
                Assert.Equal(2, app.ObjectSpace.GetObjects<KiemKho>(null).Count);
            }
        }
    }
}
