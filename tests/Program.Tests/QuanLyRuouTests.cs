/*
 * Exercises the wine deposit flow: each test builds wines, cards, deposit details and returns in
 * one object space, then either commits or runs a named action, and asserts the quantities derived
 * on cards, details and wines. Card and Deposit are shared builders, and Deposit is normally
 * chained onto a Card. Some figures are recounted when changes are saved and others only when an
 * action runs, so each test's order of commits, creations, deletions and action runs decides which
 * figures it checks.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using RENTEVEL.Module;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using RENTEVEL.Module.BusinessObjects.ThietLap;
using Xunit;

namespace Program.Tests
{
    // Wines keep MaRuou empty, so saving them pushes nothing to DynamoDB.
    public class QuanLyRuouTests
    {
        /// <summary>
        /// Builds a card for the given wine, opened today, with number "T1" unless one is passed;
        /// the detail lookup test later finds this card by that number.
        /// </summary>
        internal static QuanLyRuouGui Card(TestApp app, DanhMucRuou wine, string number = "T1") =>
            app.Create<QuanLyRuouGui>(c => { c.SoTheRuou = number; c.TenRuou = wine; c.TenKhachHang = "An"; c.NgayMoThe = DateTime.Today; });

        /// <summary>
        /// The bottle count is a double, so part-bottle deposits such as 1.5 are allowed; the
        /// whole-bottle figures asserted later are derived from it.
        /// </summary>
        internal static ChiTietGuiRuou Deposit(TestApp app, QuanLyRuouGui card, double bottles) =>
            app.Create<ChiTietGuiRuou>(d => { d.SoTheRuou = card; d.SoLuong = bottles; });

        [Fact]
        public void CardUpdateSumsDepositsAndReturns()
        {
            // Deposits of 2 and 1.5 give SoLuong 3.5; the 1 returned leaves 2.5, which is asserted
            // as 2 whole bottles remaining.
            using (var app = new TestApp())
            {
                var kind = app.Create<LoaiRuou>(k => k.TenLoaiRuou = "Vang");
                var wine = app.Create<DanhMucRuou>(w => { w.TenRuou = "A"; w.HanGui = 30; w.LoaiRuou = kind; });
                var card = Card(app, wine);
                Deposit(app, card, 2);
                Deposit(app, card, 1.5);
                // The return is created after this commit and is never saved, so its 1 bottle
                // reaches the card only through the action run.
                app.ObjectSpace.CommitChanges();
                app.Create<QuanLyLayRuou>(r => { r.SoTheRuou = card; r.SoLuong = 1; });
                app.Run(card, "Cập nhật gửi/trả");
                Assert.Equal(new[] { 3.5, 2.5, 2 }, new[] { card.SoLuong, card.SoLuongConLai, card.SoChaiNguyenConLai });
                // Expiry is the open date plus the wine's HanGui of 30 days.
                Assert.Equal(DateTime.Today.AddDays(30), card.NgayHetHan);
                Assert.Equal("Chưa hết hạn", card.TrangThai);
                // The action copies the wine's kind onto the card.
                Assert.Same(kind, card.LoaiRuou);
                // Moving the open date back 31 days, one past the 30-day limit, changes TrangThai
                // without running the action again, so the status is read from the current dates.
                card.NgayMoThe = DateTime.Today.AddDays(-31);
                Assert.Equal("Hết hạn", card.TrangThai);
            }
        }

        [Fact]
        public void SavingReturnTakesCardAndWineFromDetailAndRecountsDetailAndCard()
        {
            // The returns are tied only to the deposit detail; the commit fills in their card and
            // wine and recounts the detail and the card.
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                var card = Card(app, wine);
                var deposit = Deposit(app, card, 3.5);
                // The returns add up to 2.5 + 1 = 3.5, the whole deposit, so nothing remains and
                // Con is false; SoChaiNguyenGui counts the 3 whole bottles in 3.5.
                var back = app.Create<QuanLyLayRuou>(r => { r.ChiTietGuiRuou = deposit; r.SoLuong = 2.5; });
                var extra = app.Create<QuanLyLayRuou>(r => { r.ChiTietGuiRuou = deposit; r.SoLuong = 1; });
                app.ObjectSpace.CommitChanges();
                Assert.Same(card, back.SoTheRuou);
                Assert.Same(wine, back.TenRuou);
                Assert.Equal(new[] { 3.5, 0, 0, 3 }, new[] { deposit.SoLuongLay, deposit.SoLuongConLai, deposit.SoChaiNguyen, deposit.SoChaiNguyenGui });
                Assert.False(deposit.Con);
                Assert.Equal(new[] { 0.0, 0 }, new[] { card.SoLuongConLai, card.SoChaiNguyenConLai });

                // Deleting a return saves nothing that recounts, so only the actions do.
                app.ObjectSpace.Delete(extra);
                // With the 1-bottle return deleted, running the action on the remaining return
                // recounts its detail: 2.5 taken out of 3.5, so Con is true again.
                app.Run(back, "Cập nhật");
                Assert.Equal(2.5, deposit.SoLuongLay);
                Assert.True(deposit.Con);
                app.ObjectSpace.Delete(back);
                // With both returns gone, the detail's own action brings SoLuongLay down to 0.
                app.Run(deposit, "Cập nhật XNT");
                Assert.Equal(0, deposit.SoLuongLay);
            }
        }

        [Fact]
        public void CardUpdateOnDetailFindsCardByNumberOrMakesOne()
        {
            // The action links a detail to a card through the number typed in SoTheRuouStr,
            // reusing an existing card when that number matches one.
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                var card = Card(app, wine);
                var known = app.Create<ChiTietGuiRuou>(d => d.SoTheRuouStr = "T1");
                app.Run(known, "Cập nhật thẻ rượu");
                Assert.Same(card, known.SoTheRuou);

                // No card has number "T9", so the action creates one and copies the customer name
                // and wine from the detail.
                var unknown = app.Create<ChiTietGuiRuou>(d => { d.SoTheRuouStr = "T9"; d.TenKhachHang = "Bình"; d.TenRuou = wine; });
                app.Run(unknown, "Cập nhật thẻ rượu");
                var made = app.ObjectSpace.FindObject<QuanLyRuouGui>(CriteriaOperator.Parse("[SoTheRuou] = ?", "T9"));
                Assert.Same(made, unknown.SoTheRuou);
                Assert.Equal("Bình", made.TenKhachHang);
                Assert.Same(wine, made.TenRuou);
            }
        }

        [Fact]
        public void ExchangeRefusesTooManyBottlesElseReturnsDepositAndSellsOtherWine()
        {
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                var other = app.Create<DanhMucRuou>(w => w.TenRuou = "B");
                var deposit = Deposit(app, Card(app, wine), 3.5);
                app.ObjectSpace.CommitChanges();
                var action = app.Action(deposit, "Đổi rượu");
                // The parameter object starts filled from the deposit: at most 3, the whole
                // bottles in 3.5, and the deposited wine as the wine being exchanged.
                var exchange = (DoiRuou)action.CreateParameterObject();
                Assert.Equal(3, exchange.SoLuongRuouDoiToiDa);
                Assert.Same(wine, exchange.TenRuouKhachDoi);
                exchange.SoLuongRuouDoi = 4;
                // Asking for 4 when the limit is 3 throws before anything is recorded, so the
                // deposit still has no returns.
                Assert.Throws<UserFriendlyException>(() => action.DoExecute(exchange));
                Assert.Empty(deposit.QuanLyLayRuou);

                exchange.SoLuongRuouDoi = 2;
                exchange.TenRuouKhachNhan = other;
                exchange.SoLuongKhachNhan = 1;
                exchange.GhiChu = "đổi";
                // A valid exchange records a return of 2 against the deposit and a sale of 1
                // bottle of the other wine to the card's customer; both carry the same note.
                action.DoExecute(exchange);
                var back = deposit.QuanLyLayRuou.Single();
                Assert.Equal(2, back.SoLuong);
                Assert.Equal("đổi", back.GhiChu);
                Assert.Equal(2, deposit.SoLuongLay);
                var sale = other.QuanLyBanRuou.Single();
                Assert.Equal(new object[] { 1.0, "An", "đổi" }, new object[] { sale.SoLuong, sale.TenKhachHang, sale.GhiChu });

                // A fresh parameter object with no received wine records only another return, and
                // adds no sale to either wine.
                exchange = (DoiRuou)action.CreateParameterObject();
                exchange.SoLuongRuouDoi = 1;
                action.DoExecute(exchange);
                Assert.Equal(2, deposit.QuanLyLayRuou.Count);
                Assert.Single(other.QuanLyBanRuou);
                Assert.Empty(wine.QuanLyBanRuou);
            }
        }

        [Fact]
        public void WineStockTotalsIntakeSalesDepositsAndAdjustments()
        {
            // XNT totals: intake 10 + 5 = 15, sold 4, so shop stock is 15 − 4 = 11; 2.5 deposited
            // less 1 returned is asserted as 1 on deposit; adjustments +3 and −1 give 2; real
            // stock is 11 + 1 + 2 = 14.
            using (var app = new TestApp())
            {
                var wine = app.Create<DanhMucRuou>(w => w.TenRuou = "A");
                var other = app.Create<DanhMucRuou>(w => w.TenRuou = "B");
                app.Create<NhapKhoRuou>(n => { n.TenRuou = wine; n.SoLuong = 10; });
                app.Create<NhapKhoRuou>(n => { n.TenRuou = wine; n.SoLuong = 5; });
                app.Create<QuanLyBanRuou>(s => { s.TenRuou = wine; s.SoLuong = 4; });
                var deposit = Deposit(app, Card(app, wine), 2.5);
                var back = app.Create<QuanLyLayRuou>(r => { r.ChiTietGuiRuou = deposit; r.SoLuong = 1; });
                app.Create<NhatKyDieuChinh>(n => { n.TenRuou = wine; n.LoaiDieuChinh = LoaiDieuChinh.Tang; n.SoLuong = 3; });
                app.ObjectSpace.CommitChanges();
                // An adjustment has no save hook, so only XNT counts this one.
                app.Create<NhatKyDieuChinh>(n => { n.TenRuou = wine; n.LoaiDieuChinh = LoaiDieuChinh.Giam; n.SoLuong = 1; });
                app.Run(wine, "XNT");
                Assert.Equal(new[] { 15.0, 4, 11, 1, 2, 14 }, new[] { wine.TongNhapKho, wine.TongDaBan, wine.TonKhoBan, wine.TonKhoGui, wine.TongDieuChinh, wine.TonThucTe });
                // XNT also collects the returns for this wine into its list and leaves the other
                // wine's list empty.
                Assert.Same(back, wine.QuanLyLayRuou.Single());
                Assert.Empty(other.QuanLyLayRuou);

                // With the last record of each list deleted, XNT brings the totals back to zero.
                foreach (object record in wine.NhapKhoRuou.Cast<object>().Concat(wine.QuanLyBanRuou).Concat(wine.NhatKyDieuChinh).Concat(new object[] { back, deposit, deposit.SoTheRuou }))
                {
                    // The deposit's card is deleted along with the records, so no deposit remains
                    // for the wine.
                    app.ObjectSpace.Delete(record);
                }
                // Only the totals whose lists are now empty are asserted.
                app.Run(wine, "XNT");
                Assert.Equal(new[] { 0.0, 0, 0, 0 }, new[] { wine.TongNhapKho, wine.TongDaBan, wine.TonKhoGui, wine.TongDieuChinh });
            }
        }
    }
}
