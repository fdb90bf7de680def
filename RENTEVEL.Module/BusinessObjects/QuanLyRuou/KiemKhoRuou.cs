/*
 * Defines one persisted stock-check row per DanhMucRuou item and date window, with totals computed
 * from four other record types. CapNhatTonKhoActionMethod sums the quantities of the NhapKhoRuou,
 * QuanLyBanRuou, ChiTietGuiRuou and QuanLyLayRuou records that fall in [TuNgay, DenNgay] for
 * TenRuou, and OnSaving calls it before every save. The stored totals feed TonKhoBan, TonKhoGui,
 * TonCuoi and SoCanBang, and each of these getters recomputes its value on every read. CanBangKho
 * uses the sign of SoCanBang to either add a QuanLyBanRuou record or raise TonDau.
 * TongHopKiemKhoActionMethod attaches the row to a KiemKho header keyed by the two dates, and
 * creates that header if none exists.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using System.Linq;

namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    /// <summary>
    /// The default list filter shows only rows where at least one of the five quantities is above
    /// zero, and "Tất cả" applies no criteria. The three Appearance rules have empty criteria, so
    /// they color their columns on every row.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Kiểm kho")]
    [XafDisplayName("Chi tiết kiểm kho Rượu")]
    [ImageName("BO_Report")]
    [ListViewFilter("Có phát sinh", "[TonDau] > 0 OR [TongMua] > 0 OR [TongBan] > 0 OR [TongGui] > 0 OR [TongTra] > 0", true, Index = 0)]
    [ListViewFilter("Tất cả", null, false, Index = 0)]
    [Appearance("TonCuoi-ListView-XanhLo", AppearanceItemType = "ViewItem", TargetItems = "TonCuoi", Criteria = "", Context = "Any", BackColor = "LightGreen", FontColor = "Black", Priority = 1)]
    [Appearance("TonKhoGui-ListView-XanhLo", AppearanceItemType = "ViewItem", TargetItems = "TonKhoGui", Criteria = "", Context = "Any", BackColor = "LightGray", FontColor = "Black", Priority = 1)]
    [Appearance("TonKhoBan-ListView-XanhLo", AppearanceItemType = "ViewItem", TargetItems = "TonKhoBan", Criteria = "", Context = "Any", BackColor = "Khaki", FontColor = "Black", Priority = 1)]
    public class KiemKhoRuou : MasterBaseObject
    {
        private string ghiChu;
        private double tongTra;
        private double tongBan;
        private DanhMucRuou tenRuou;
        private double tongMua;
        private double tongGui;
        private double tonCuoi;
        private DateTime denNgay;
        private DateTime tuNgay;
        private double tonDau;
        private KiemKho maKiemKho;
        private double tonKhoBan;
        private double tonKhoGui;
        private double tonKiemKho;
        private double soCanBang;

        public KiemKhoRuou(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        /// <summary>
        /// Recomputing the totals before the base save means the stored TongMua, TongBan, TongGui
        /// and TongTra match the records in the date window as they stand at save time.
        /// </summary>
        protected override void OnSaving()
        {
            CapNhatTonKhoActionMethod();
            base.OnSaving();
        }
        /// <summary>
        /// This is read-only in the UI. TongHopKiemKhoActionMethod sets it to the KiemKho header
        /// whose key is built from TuNgay and DenNgay.
        /// </summary>
        [Association("KiemKho-KiemKhoRuou"), ModelDefault("AllowEdit", "False"), DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Mã kiểm kho")]
        public KiemKho MaKiemKho
        {
            get { return maKiemKho; }
            set { SetPropertyValue(nameof(MaKiemKho), ref maKiemKho, value); }
        }
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tên rượu")]
        public DanhMucRuou TenRuou
        {
            get { return tenRuou; }
            set { SetPropertyValue(nameof(TenRuou), ref tenRuou, value); }
        }
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tồn đầu")]
        public double TonDau
        {
            get { return tonDau; }
            set { SetPropertyValue(nameof(TonDau), ref tonDau, value); }
        }
        /// <summary>
        /// This is the inclusive start of the window. The four collection getters compare record
        /// dates with &gt;= against this exact value, so if it carries a time of day, earlier
        /// records on that same day are left out.
        /// </summary>
        [ModelDefault("EditMask", "dd/MM/yyyy"), ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Từ ngày")]
        public DateTime TuNgay
        {
            get { return tuNgay; }
            set { SetPropertyValue(nameof(TuNgay), ref tuNgay, value); }
        }
        /// <summary>
        /// This is an inclusive end day. The collection getters compare with &lt;
        /// DenNgay.AddDays(1), so every record on the last day counts, whatever its time.
        /// </summary>
        [ModelDefault("EditMask", "dd/MM/yyyy"), ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Đến ngày")]
        public DateTime DenNgay
        {
            get { return denNgay; }
            set { SetPropertyValue(nameof(DenNgay), ref denNgay, value); }
        }
        /// <summary>
        /// Only CapNhatTonKhoActionMethod fills this, with the sum of NhapKhoRuou.SoLuong over the
        /// window. The total for sales below is filled the same way from QuanLyBanRuou.SoLuong.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tổng mua")]
        public double TongMua
        {
            get { return tongMua; }
            set { SetPropertyValue(nameof(TongMua), ref tongMua, value); }
        }
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tổng bán")]
        public double TongBan
        {
            get { return tongBan; }
            set { SetPropertyValue(nameof(TongBan), ref tongBan, value); }
        }
        [ModelDefault("AllowEdit", "False"), NonPersistent]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tồn kho bán")]
        public double TonKhoBan
        {
            // The getter overwrites the field on every read, so any value passed to the setter is
            // lost on the next get. For example, TongMua 5 and TongBan 3 give 2, and the result
            // goes negative when sales exceed purchases.
            get { tonKhoBan = (TongMua - TongBan); return tonKhoBan; }
            set { SetPropertyValue(nameof(TonKhoBan), ref tonKhoBan, value); }
        }
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tổng gửi")]
        public double TongGui
        {
            get { return tongGui; }
            set { SetPropertyValue(nameof(TongGui), ref tongGui, value); }
        }
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tổng trả")]
        public double TongTra
        {
            get { return tongTra; }
            set { SetPropertyValue(nameof(TongTra), ref tongTra, value); }
        }
        [ModelDefault("AllowEdit", "False"), Browsable(false)]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tồn kho gửi")]
        public double TonKhoGui
        {
            // Works like TonKhoBan, but as TongGui minus TongTra.
            get { tonKhoGui = (TongGui - TongTra); return tonKhoGui; }
            set { SetPropertyValue(nameof(TonKhoGui), ref tonKhoGui, value); }
        }
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tồn cuối kỳ"), NonPersistent]
        public double TonCuoi
        {
            // Worked example: TonDau 10, TonKhoBan 2 (5 - 3) and TonKhoGui 3 (4 - 1) give 15.
            get { tonCuoi = (TonDau + TonKhoBan + TonKhoGui); return tonCuoi; }
            set { SetPropertyValue(nameof(TonCuoi), ref tonCuoi, value); }
        }
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Tồn thực tế kiểm kho")]
        public double TonKiemKho
        {
            get { return tonKiemKho; }
            set { SetPropertyValue(nameof(TonKiemKho), ref tonKiemKho, value); }
        }
        [ModelDefault("AllowEdit", "False"), Browsable(false)]
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Số cân bằng"), NonPersistent]
        public double SoCanBang
        {
            // A positive result means the computed TonCuoi is above the counted TonKiemKho. For
            // example, 15 - 12 = 3. CanBangKho branches on the sign of this value.
            get { soCanBang = (TonCuoi - TonKiemKho); return soCanBang; }
            set { SetPropertyValue(nameof(SoCanBang), ref soCanBang, value); }
        }
        [DetailViewLayout("Thông tin kiểm kho", 0), XafDisplayName("Ghi chú"), Size(100)]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue(nameof(GhiChu), ref ghiChu, value); }
        }

        [ModelDefault("AllowEdit", "False"), XafDisplayName("Chi tiết nhập rượu")]
        public XPCollection<NhapKhoRuou> NhapKhoRuou
        {
            get
            {
                OperandValue[] param;
                // Parse returns one OperandValue for each ? in placeholder order, and the three
                // lines below fill them in. Each new value comes from the current TuNgay, DenNgay
                // and TenRuou on every access.
                var expression = CriteriaOperator.Parse("[NgayNhapKho] >= ? AND [NgayNhapKho] < ? AND [TenRuou] == ?", out param);
                param[0].Value = TuNgay;
                // Worked example: DenNgay on day 5 at midnight gives an exclusive bound of day 6
                // at midnight, so a record at 23:59 on day 5 is included.
                param[1].Value = DenNgay.AddDays(1);
                param[2].Value = TenRuou;
                // Each read builds a new, uncached collection bound to this object's Session, so
                // repeated reads query again.
                var coll = new XPCollection<NhapKhoRuou>(Session, expression);
                return coll;
            }
        }

        [ModelDefault("AllowEdit", "False"), XafDisplayName("Chi tiết bán rượu")]
        public XPCollection<QuanLyBanRuou> QuanLyBanRuou
        {
            get
            {
                OperandValue[] param;
                // Same window and reference match as above, applied to NgayBan of QuanLyBanRuou.
                var expression = CriteriaOperator.Parse("[NgayBan] >= ? AND [NgayBan] < ? AND [TenRuou] == ?", out param);
                param[0].Value = TuNgay;
                param[1].Value = DenNgay.AddDays(1);
                param[2].Value = TenRuou;
                var coll = new XPCollection<QuanLyBanRuou>(Session, expression);
                return coll;
            }
        }
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Chi tiết gửi rượu")]
        public XPCollection<ChiTietGuiRuou> ChiTietGuiRuou
        {
            get
            {
                OperandValue[] param;
                // Same window and reference match, applied to ThoiGianGui of ChiTietGuiRuou.
                var expression = CriteriaOperator.Parse("[ThoiGianGui] >= ? AND [ThoiGianGui] < ? AND [TenRuou] == ?", out param);
                param[0].Value = TuNgay;
                param[1].Value = DenNgay.AddDays(1);
                param[2].Value = TenRuou;
                var coll = new XPCollection<ChiTietGuiRuou>(Session, expression);
                return coll;
            }
        }
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Chi tiết trả rượu")]
        public XPCollection<QuanLyLayRuou> QuanLyLayRuou
        {
            get
            {
                OperandValue[] param;
                // This collection matches by the nested TenRuou string of the linked
                // ChiTietGuiRuou, not by object reference. When TenRuou is null, the parameter
                // becomes null.
                var expression = CriteriaOperator.Parse("[ThoiGianLay] >= ? AND [ThoiGianLay] < ? AND [ChiTietGuiRuou.TenRuou.TenRuou] == ?", out param);
                param[0].Value = TuNgay;
                param[1].Value = DenNgay.AddDays(1);
                param[2].Value = TenRuou?.TenRuou;
                var coll = new XPCollection<QuanLyLayRuou>(Session, expression);
                return coll;
            }
        }

        /// <summary>
        /// XAF shows this method as an action, and AutoCommit commits the object space after it
        /// runs. OnSaving also calls it before each save.
        /// </summary>
        [Action(Caption = "Cập nhật XNT", ImageName = "Attention", AutoCommit = true)]
        public void CapNhatTonKhoActionMethod()
        {
            // Each read of a collection property builds and queries a new collection, so the Count
            // check and the Sum load their data separately. When there are no matches, the total
            // is set to 0 explicitly.
            if (NhapKhoRuou.Count > 0)
            {
                TongMua = NhapKhoRuou.Sum(a => a.SoLuong);
            }
            else
            {
                TongMua = 0;
            }
            if (QuanLyBanRuou.Count > 0)
            {
                TongBan = QuanLyBanRuou.Sum(a => a.SoLuong);
            }
            else
            {
                TongBan = 0;
            }
            if (ChiTietGuiRuou.Count > 0)
            {
                // For ChiTietGuiRuou the sum uses SoChaiNguyenGui rather than SoLuong.
                TongGui = ChiTietGuiRuou.Sum(b => b.SoChaiNguyenGui);
            }
            else
            {
                TongGui = 0;
            }
            if (QuanLyLayRuou.Count > 0)
            {
                // For QuanLyLayRuou the sum uses SoChaiNguyen.
                TongTra = QuanLyLayRuou.Sum(b => b.SoChaiNguyen);
            }
            else
            {
                TongTra = 0;
            }
        }
        public void CanBangKho()
        {
            // TonKiemKho starts at 0, so this guard fails only when TonKiemKho is negative and
            // TongGui is not above zero.
            if (TongGui > 0 || TonKiemKho >= 0)
            {
                if (SoCanBang > 0)
                {
                    // When there is a surplus, a QuanLyBanRuou record for the difference is
                    // created in this Session, dated TuNgay so it falls inside the window. For
                    // example, TonCuoi 15 and TonKiemKho 12 give a record of 3. Once it is saved
                    // and the totals are recomputed, TongBan rises by 3 and TonCuoi drops to 12.
                    QuanLyBanRuou ban = new QuanLyBanRuou(Session);
                    ban.TenRuou = TenRuou;
                    ban.SoLuong = SoCanBang;
                    ban.NgayBan = TuNgay;
                    ban.GhiChu = "Dữ liệu tự động - Cân bằng kho";
                    this.GhiChu = "Cân bằng kho tự động - Tăng bán";
                }
                else if (SoCanBang < 0)
                {
                    // When there is a shortfall, TonDau absorbs it. For example, TonCuoi 10 and
                    // TonKiemKho 13 give SoCanBang -3, TonDau rises by 3, and TonCuoi then reads
                    // 13 so SoCanBang becomes 0.
                    TonDau = TonDau + Math.Abs(SoCanBang);
                    this.GhiChu = "Cân bằng kho tự động - Tăng Tồn đầu";
                }
                else
                {
                    // When the counts already match, only the note changes.
                    this.GhiChu = "Cân bằng kho tự động - Tồn kho 01/09/2020 bằng số khách gửi";
                }
            }
        }
        public void TongHopKiemKhoActionMethod()
        {
            // Both dates must be set past DateTime.MinValue, otherwise nothing happens and
            // MaKiemKho stays unchanged.
            if (TuNgay > DateTime.MinValue)
            {
                if (DenNgay > DateTime.MinValue)
                {
                    // The key has 12 characters: six yyMMdd digits for TuNgay followed by six for
                    // DenNgay. Rows with the same window therefore share one header.
                    var ngayStr = $"{TuNgay.ToString("yyMMdd")}{DenNgay.ToString("yyMMdd")}";
                    // This looks for an existing header with that key in the same Session. Reusing
                    // it avoids creating a duplicate KiemKho for a window that already has one.
                    var kiemKho = Session.FindObject<KiemKho>(CriteriaOperator.Parse($"MaKiemKho='{ngayStr}'"));
                    if (kiemKho != null)
                    {
                        MaKiemKho = kiemKho;
                    }
                    else
                    {
                        // No header exists yet, so one is created, given the key and both dates,
                        // saved in this Session and linked.
                        KiemKho kiemKhoMoi = new KiemKho(Session);
                        kiemKhoMoi.MaKiemKho = ngayStr;
                        kiemKhoMoi.TuNgay = TuNgay;
                        kiemKhoMoi.DenNgay = DenNgay;
                        kiemKhoMoi.Save();
                        MaKiemKho = kiemKhoMoi;
                    }
                }
            }
        }
    }
}
