/*
 * Defines three persisted XPO business objects for wine kept on deposit: a deposit card
 * (QuanLyRuouGui) owning its deposit detail lines (ChiTietGuiRuou) and return records
 * (QuanLyLayRuou), plus a flat history record (TraCuuLichSuGuiTraRuou). A return record links to a
 * card and to one of that card's detail lines. When the return is saved, it copies the card from
 * the detail line and the wine from the card. After the save it calls refresh methods on the
 * detail line and on the wine. The card's action totals its deposits and returns into
 * remaining-quantity fields that are read-only in the UI.
 */
namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    using System;
    using System.ComponentModel;
    using System.Linq;

    using DevExpress.Xpo;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Validation;
    using DevExpress.ExpressApp.DC;
    using RENTEVEL.Module.BusinessObjects.ThietLap;
    using System.Linq.Expressions;

    [DefaultClassOptions]
    [XafDefaultProperty("TenRuou")]
    [XafDisplayName("Trả rượu")]
    [ImageName("BO_Report")]
    [NavigationItem("Kho")]
    public class QuanLyLayRuou : MasterBaseObject
    {
        public QuanLyLayRuou(Session session)
            : base(session)
        {

        }

        /// <summary>
        /// Sets the pickup time to the current local time when a new return record is created;
        /// records loaded from the database keep their stored value.
        /// </summary>
        public override void AfterConstruction()
        {
            ThoiGianLay = DateTime.Now;
            base.AfterConstruction();
        }
        // Save ===========================================================
        protected override void OnSaved()
        {
            // The follow-up calls run only after the base save completes, so they are made once
            // this return record has been persisted.
            base.OnSaved();

            // Calls CapNhatXuatNhapTonActionMethod on the linked detail line after every save of
            // this return; nothing is called when no detail line is set.
            if (this.ChiTietGuiRuou != null)
            {
                this.ChiTietGuiRuou.CapNhatXuatNhapTonActionMethod();
            }

            // Calls CapNhatTonKhoLenDynamoDB on the wine, as read through the TenRuou getter,
            // which takes the wine from the card whenever a card is set.
            if (TenRuou != null) TenRuou.CapNhatTonKhoLenDynamoDB();
        }
        /// <summary>
        /// Keeps the denormalised links consistent with the chosen detail line before persisting:
        /// the card is taken from the detail line, then the wine from that card.
        /// </summary>
        protected override void OnSaving()
        {
            if (this.ChiTietGuiRuou != null && SoTheRuou != this.ChiTietGuiRuou.SoTheRuou)
            {
                SoTheRuou = this.ChiTietGuiRuou.SoTheRuou;
            }

            // Runs after the card sync above, so the wine is read from the card that will actually
            // be saved.
            if (SoTheRuou != null && TenRuou != SoTheRuou.TenRuou)
            {
                TenRuou = SoTheRuou.TenRuou;
            }

            base.OnSaving();
        }

        // Action =========================================================
        [Action(Caption = "Cập nhật", ImageName = "Attention", AutoCommit = true)]
        public void CapNhatSoLuongGuiActionMethod()
        {
            // Re-runs the same detail-line refresh as OnSaved on demand; AutoCommit commits the
            // session after the action.
            if (this.ChiTietGuiRuou != null)
            {
                this.ChiTietGuiRuou.CapNhatXuatNhapTonActionMethod();
            }
        }

        // Property ========================================
        private QuanLyRuouGui quanLyRuouGui;
        /// <summary>
        /// Reference side of the card-to-returns association; it pairs with the card's
        /// QuanLyLayRuou collection.
        /// </summary>
        [DetailViewLayout("Thông tin trả rượu")]
        [XafDisplayName("Số thẻ rượu")]
        [Association("QuanLyRuouGui-QuanLyLayRuou")]
        public QuanLyRuouGui SoTheRuou
        {
            get { return quanLyRuouGui; }
            set { SetPropertyValue("SoTheRuou", ref quanLyRuouGui, value); }
        }

        private DanhMucRuou tenRuou;
        /// <summary>
        /// Whenever a card is set, the getter overwrites the field with the card's wine, so a value
        /// assigned through the setter only lasts while no card is linked.
        /// </summary>
        [Browsable(false)]
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin trả rượu")]
        [XafDisplayName("Tên rượu")]
        public DanhMucRuou TenRuou { get { if (SoTheRuou != null) { tenRuou = SoTheRuou.TenRuou; } return tenRuou; } set { SetPropertyValue("TenRuou", ref tenRuou, value); } }

        private ChiTietGuiRuou chiTietGuiRuou;
        /// <summary>
        /// Restricts the lookup list to detail lines whose SoTheRuou equals this record's card, so
        /// a card should be chosen before the detail line.
        /// </summary>
        [DataSourceCriteria("[SoTheRuou] = '@this.SoTheRuou'")]
        [DetailViewLayout("Thông tin trả rượu")]
        [XafDisplayName("Tên rượu")]
        [Association("ChiTietGuiRuou-QuanLyLayRuou")]
        public ChiTietGuiRuou ChiTietGuiRuou
        {
            get { return chiTietGuiRuou; }
            set { SetPropertyValue("ChiTietGuiRuou", ref chiTietGuiRuou, value); }
        }

        private double soLuong;
        /// <summary>
        /// The percent format multiplies the displayed value by 100, so a stored quantity of 1.5 is
        /// shown as 150 %.
        /// </summary>
        [XafDisplayName("Số lượng")]
        [DetailViewLayout("Thông tin trả rượu")]
        [ModelDefault("EditMask", "#,##0 %")]
        [ModelDefault("DisplayFormat", "#,##0 %")]
        public double SoLuong
        {
            get { return soLuong; }
            set { SetPropertyValue("SoLuong", ref soLuong, value); }
        }

        private DateTime thoiGianLay;
        [XafDisplayName("Thời gian lấy")]
        [DetailViewLayout("Thông tin trả rượu")]
        public DateTime ThoiGianLay
        {
            get { return thoiGianLay; }
            set { SetPropertyValue("ThoiGianLay", ref thoiGianLay, value); }
        }

        /// <summary>
        /// The getter recomputes the field from SoLuong on every read, so a value passed to the
        /// setter is replaced on the next read; Math.Truncate rounds toward zero, so -2.7 gives -2.
        /// </summary>
        private double soChaiNguyen;
        // Tổng số chai nguyên trả = phần nguyên của số lượng (8.5 → trả 8 chai)
        [ImmediatePostData()]
        [ModelDefault("EditMask", "#,##0 chai")]
        [ModelDefault("DisplayFormat", "#,##0 chai")]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Số chai nguyên")]
        [DetailViewLayout("Thông tin trả rượu")]
        public double SoChaiNguyen { get { soChaiNguyen = Math.Truncate(SoLuong); return soChaiNguyen; } set { SetPropertyValue("SoChaiNguyen", ref soChaiNguyen, value); } }

        private bool nguyenChai;
        /// <summary>
        /// Not stored; while a detail line is linked, the getter mirrors that line's NguyenChai,
        /// otherwise it returns the last value held in the field.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [NonPersistent]
        [DetailViewLayout("Thông tin trả rượu")]
        [XafDisplayName("Nguyên chai")]
        public bool NguyenChai
        {
            get
            {
                if (this.ChiTietGuiRuou != null)
                {
                    nguyenChai = this.ChiTietGuiRuou.NguyenChai;
                }
                return nguyenChai;
            }
            set
            {
                SetPropertyValue("NguyenChai", ref nguyenChai, value);
            }
        }

        private string ghiChu;
        [DetailViewLayout("Thông tin trả rượu")]
        [XafDisplayName("Ghi chú")]
        [Size(100)]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
    }

    /// <summary>
    /// Deposit card for one wine; the criteria rule blocks deleting a card while it still has
    /// detail lines.
    /// </summary>
    [DefaultClassOptions]
    [DefaultProperty("SoTheRuou")]
    [XafDisplayName("Thẻ gửi rượu")]
    [ImageName("BO_Report")]
    [NavigationItem("Kho")]
    [RuleCriteria("KhongXoa-QuanLyRuouGui-co-ChiTietGuiRuou", DefaultContexts.Delete, "[ChiTietGuiRuou].Count() == 0", SkipNullOrEmptyValues = false, CustomMessageTemplate = "Không thể xóa Thẻ gửi rượu có Chi tiết gửi rượu")]
    public class QuanLyRuouGui : MasterBaseObject
    {
        public QuanLyRuouGui(Session session)
            : base(session)
        {

        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // Action =========================================================
        [Action(Caption = "Cập nhật gửi/trả", ImageName = "Attention", AutoCommit = true)]
        public void CapNhatSoLuongGuiActionMethod()
        {
            // Recomputes the card totals from both collections; AutoCommit saves the results. For
            // example, deposits of 2 and 1.5 with returns of 1 and 0.5 give SoLuong 3.5 and
            // SoLuongConLai 2.
            if (this.ChiTietGuiRuou.Count > 0)
            {
                SoLuong = ChiTietGuiRuou.Sum(a => a.SoLuong);
            }

            else
            {
                SoLuong = 0;
            }

            // Tồn kho
            double tongNhap = 0; // Tổng tồn nhập ban đầu
            double tongTra = 0; // Tổng khách trả lại
            if (this.ChiTietGuiRuou.Count > 0)
            {
                tongNhap = ChiTietGuiRuou.Sum(a => a.SoLuong);
            }
            if (this.QuanLyLayRuou.Count > 0)
            {
                tongTra = QuanLyLayRuou.Sum(a => a.SoLuong);
            }
            // Total deposited minus total returned; the result can be negative if more is returned
            // than was deposited.
            SoLuongConLai = tongNhap - tongTra;
            // Tồn sl nguyên
            double chaiNguyenNhap = 0; // Tổng tồn nhùng nguyên chai = Std của chi tiết gửi lũy kế
            double chaiNguyenTra = 0; // Tổng khách trả lại nguyên chai = Std của trả rượu lũy kế
            if (this.ChiTietGuiRuou.Count > 0)
            {
                chaiNguyenNhap = ChiTietGuiRuou.Sum(a => a.SoChaiNguyenGui);
            }
            if (this.QuanLyLayRuou.Count > 0)
            {
                chaiNguyenTra = QuanLyLayRuou.Sum(a => a.SoChaiNguyen);
            }
            // Whole bottles left: sum of the detail lines' SoChaiNguyenGui minus the truncated
            // SoChaiNguyen of each return, e.g. 3 deposited and returns of 1.7 and 0.4 give 3 - (1
            // + 0) = 2.
            SoChaiNguyenConLai = chaiNguyenNhap - chaiNguyenTra;
        }

        // Property ========================================
        private string soTheRuou;
        /// <summary>
        /// Required and unique across cards, so it serves as the card's identifying number and
        /// default display value.
        /// </summary>
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [RuleRequiredField]
        [RuleUniqueValue]
        [XafDisplayName("Thẻ rượu")]
        [Size(100)]
        public string SoTheRuou
        {
            get { return soTheRuou; }
            set { SetPropertyValue("SoTheRuou", ref soTheRuou, value); }
        }

        private string tenKhachHang;
        /// <summary>
        /// Stored in a column named TenKhachHangStr instead of one named after the property.
        /// </summary>
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [XafDisplayName("Tên khách hàng")]
        [Persistent("TenKhachHangStr")]
        public string TenKhachHang { get { return tenKhachHang; } set { SetPropertyValue("TenKhachHang", ref tenKhachHang, value); } }

        private string soDienThoai;
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [XafDisplayName("Số điện thoại")]
        [Size(100)]
        public string SoDienThoai
        {
            get { return soDienThoai; }
            set { SetPropertyValue("SoDienThoai", ref soDienThoai, value); }
        }

        private DanhMucRuou tenRuou;
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [XafDisplayName("Tên rượu")]
        [Association("DanhMucRuou-QuanLyRuouGui")]
        public DanhMucRuou TenRuou
        {
            get { return tenRuou; }
            set { SetPropertyValue("TenRuou", ref tenRuou, value); }
        }

        private RENTEVEL.Module.BusinessObjects.ThietLap.LoaiRuou loaiRuou;
        /// <summary>
        /// Not stored; it is read from the card's wine each time a wine is set, otherwise the last
        /// held value is returned.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [NonPersistent]
        [XafDisplayName("Loại rượu")]
        public RENTEVEL.Module.BusinessObjects.ThietLap.LoaiRuou LoaiRuou { get { if (TenRuou != null) { loaiRuou = TenRuou.LoaiRuou; } return loaiRuou; } set { SetPropertyValue("LoaiRuou", ref loaiRuou, value); } }

        private double soLuong;
        [ModelDefault("EditMask", "#,##0 %")]
        [ModelDefault("DisplayFormat", "#,##0 %")]
        [XafDisplayName("Số lượng gửi")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        public double SoLuong
        {
            get
            {
                // When detail lines exist, the getter replaces the stored value with their sum.
                // Only an empty card returns the stored field, which the action sets to 0.
                if (this.ChiTietGuiRuou.Count > 0)
                {
                    soLuong = ChiTietGuiRuou.Sum(a => a.SoLuong);
                }

                return soLuong;
            }
            set { SetPropertyValue("SoLuong", ref soLuong, value); }
        }

        private DateTime ngayMoThe;
        [ModelDefault("EditMask", "dd/MM/yyyy")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [XafDisplayName("Ngày mở thẻ")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        public DateTime NgayMoThe { get { return ngayMoThe; } set { SetPropertyValue("NgayMoThe", ref ngayMoThe, value); } }

        private DateTime ngayHetHan;
        /// <summary>
        /// Not stored; it is the opening date plus the wine's HanGui in days, e.g. opening day plus
        /// 90. With no wine it returns the field, which is DateTime.MinValue unless something has
        /// set it.
        /// </summary>
        [NonPersistent]
        [ModelDefault("EditMask", "dd/MM/yyyy")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [XafDisplayName("Ngày hết hạn")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        public DateTime NgayHetHan { get { if (TenRuou != null) { ngayHetHan = NgayMoThe.AddDays(TenRuou.HanGui); } return ngayHetHan; } set { SetPropertyValue("NgayHetHan", ref ngayHetHan, value); } }

        private double soLuongConLai;
        /// <summary>
        /// Changed in this class only by CapNhatSoLuongGuiActionMethod, so it is stale until that
        /// action runs after deposits or returns change.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [ModelDefault("EditMask", "#,##0 %")]
        [ModelDefault("DisplayFormat", "#,##0 %")]
        [XafDisplayName("Số lượng còn lại")]
        public double SoLuongConLai { get { return soLuongConLai; } set { SetPropertyValue("SoLuongConLai", ref soLuongConLai, value); } }

        [NonPersistent]
        [XafDisplayName("Trạng thái")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [ModelDefault("AllowEdit", "False")]
        public string TrangThai
        {
            get
            {
                // Compares against the current local time, so a card with no wine (and an unset
                // expiry) reports expired; an expiry equal to or later than now counts as not
                // expired.
                if (NgayHetHan < DateTime.Now)
                {
                    return "Hết hạn";
                }
                else
                {
                    return "Chưa hết hạn";
                }
            }
        }

        private double soChaiNguyenConLai;
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin gửi rượu", 0)]
        [ModelDefault("EditMask", "#,##0")]
        [ModelDefault("DisplayFormat", "#,##0")]
        [XafDisplayName("Số chai nguyên còn lại")]
        public double SoChaiNguyenConLai { get { return soChaiNguyenConLai; } set { SetPropertyValue("SoChaiNguyenConLai", ref soChaiNguyenConLai, value); } }

        /// <summary>
        /// Collection side of the card-to-detail association, which the delete rule counts.
        /// </summary>
        [Association("QuanLyRuouGui-ChiTietGuiRuou")]
        [XafDisplayName("Chi tiết rượu gửi")]
        public XPCollection<ChiTietGuiRuou> ChiTietGuiRuou
        {
            get { return GetCollection<ChiTietGuiRuou>("ChiTietGuiRuou"); }
        }

        /// <summary>
        /// Returns linked through QuanLyLayRuou.SoTheRuou; summed by the action for the remaining
        /// quantities.
        /// </summary>
        [Association("QuanLyRuouGui-QuanLyLayRuou")]
        [XafDisplayName("Chi tiết trả rượu")]
        public XPCollection<QuanLyLayRuou> QuanLyLayRuou
        {
            get { return GetCollection<QuanLyLayRuou>("QuanLyLayRuou"); }
        }
    }

    /// <summary>
    /// Flat history row: every property is a plain stored value with no associations or computed
    /// getters, so the wine reference does not update other objects.
    /// </summary>
    [DefaultClassOptions]
    [XafDisplayName("Tra cứu lịch sử gửi trả")]
    [ImageName("BO_Report")]
    public class TraCuuLichSuGuiTraRuou : MasterBaseObject
    {
        public TraCuuLichSuGuiTraRuou(Session session)
            : base(session)
        {

        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        // Property ========================================
        private string soTheRuou;
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Số thẻ rượu")]
        public string SoTheRuou { get { return soTheRuou; } set { SetPropertyValue("SoTheRuou", ref soTheRuou, value); } }

        private string tenKhachHang;
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Tên khách hàng")]
        public string TenKhachHang { get { return tenKhachHang; } set { SetPropertyValue("TenKhachHang", ref tenKhachHang, value); } }

        private string soDienThoai;
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Số điện thoại")]
        public string SoDienThoai { get { return soDienThoai; } set { SetPropertyValue("SoDienThoai", ref soDienThoai, value); } }

        private DateTime ngayThucHien;
        [ModelDefault("EditMask", "dd/MM/yyyy")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [XafDisplayName("Ngày thực hiện")]
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        public DateTime NgayThucHien { get { return ngayThucHien; } set { SetPropertyValue("NgayThucHien", ref ngayThucHien, value); } }

        private DanhMucRuou tenRuou;
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Tên rượu")]
        public DanhMucRuou TenRuou { get { return tenRuou; } set { SetPropertyValue("TenRuou", ref tenRuou, value); } }

        private double soLuong;
        [ModelDefault("EditMask", "#,##0 %")]
        [ModelDefault("DisplayFormat", "#,##0 %")]
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Số lượng")]
        public double SoLuong { get { return soLuong; } set { SetPropertyValue("SoLuong", ref soLuong, value); } }

        private string trangThai;
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Trạng thái")]
        [Size(100)]
        public string TrangThai { get { return trangThai; } set { SetPropertyValue("TrangThai", ref trangThai, value); } }

        private string ghiChu;
        [DetailViewLayout("Thông tin gửi trả rượu", 0)]
        [XafDisplayName("Ghi chú")]
        [Size(100)]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
    }
}
