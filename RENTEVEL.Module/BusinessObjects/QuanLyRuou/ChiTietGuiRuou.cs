/*
 * Tracks one deposit of wine left by a customer. It stores the deposited quantity and derives the
 * amount taken, the amount remaining and whole-bottle counts from the linked QuanLyLayRuou
 * history. While a QuanLyRuouGui card is linked, the wine, customer, phone and date getters copy
 * their values from that card. Before each save, OnSaving recomputes SoLuongLay from the history.
 * After each save, OnSaved asks the card to recount and the DanhMucRuou entry to call
 * CapNhatTonKhoLenDynamoDB. The actions can record an exchange as a take plus an optional sale,
 * and can link or create the card.
 */
using System;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using System.ComponentModel;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Concurrent;
using DevExpress.ExpressApp;
using RENTEVEL.Module.BusinessObjects.ThietLap;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2;
using Amazon.CognitoIdentityProvider.Model;
using Amazon;

namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    /// <summary>
    /// The "Còn" filter is the default list filter and shows rows whose stored SoLuongConLai is
    /// above zero, while "Tất cả" shows every row. The delete rule refuses deletion while the
    /// QuanLyLayRuou history has any entry.
    /// </summary>
    [DefaultClassOptions, ImageName("BO_Report")]
    [NavigationItem("Kho")]
    [DefaultProperty("TenRuou")]
    [ListViewFilter("Còn", "[SoLuongConLai] > 0", true, Index = 0)]
    [ListViewFilter("Tất cả", null, false, Index = 0)]
    [DefaultListViewOptions(MasterDetailMode.ListViewAndDetailView, true, NewItemRowPosition.None)]
    [RuleCriteria("KhongXoa-ChiTietGuiRuou-co-QuanLyLayRuou", DefaultContexts.Delete, "[QuanLyLayRuou].Count() == 0",SkipNullOrEmptyValues = false, CustomMessageTemplate = "Không thể xóa Danh sách rượu gửi có Lịch sử trả rượu")]
    [XafDisplayName("Danh sách rượu gửi")]
    public class ChiTietGuiRuou : MasterBaseObject
    {
        /// <summary>
        /// The getters of several derived properties overwrite these fields, so for those
        /// properties the field holds only the value from the last read.
        /// </summary>
        double soChaiNguyenGui;
        string soTheRuouStr;
        string tenKhachHang;
        string maSoBan;
        bool con;
        DateTime ngayHetHan;
        DateTime thoiGianGui;
        double soLuongConLai;
        double soLuongLay;
        double soChaiNguyen;
        bool nguyenChai;
        double soLuong;
        QuanLyRuouGui soTheRuou;
        DanhMucRuou tenRuou;
        string sTT;
        string soDienThoai;
        DateTime ngayMoThe;
        public ChiTietGuiRuou(Session session) : base(session) { }
        public override void AfterConstruction()
        {
            // AfterConstruction runs only for newly created objects, so records loaded from the
            // database keep their stored deposit time.
            ThoiGianGui = DateTime.Now;
            base.AfterConstruction();
        }
        protected override void OnSaved()
        {
            // These calls run after the write has completed, so the card and the wine catalog see
            // this record's saved values. Each call is skipped when its link is null.
            base.OnSaved();
            if (SoTheRuou != null)
            {
                SoTheRuou.CapNhatSoLuongGuiActionMethod();
            }
            if (TenRuou != null)
            {
                TenRuou.CapNhatTonKhoLenDynamoDB();
            }

        }
        protected override void OnSaving()
        {
            // Rebuilding SoLuongLay here keeps the stored value in step with the history on every
            // save. For example, takes of 0.5 and 0.25 give 0.75, and an empty history gives 0.
            if (this.QuanLyLayRuou.Count > 0)
            {
                SoLuongLay = this.QuanLyLayRuou.Sum(a => a.SoLuong);
                
            }
            else
            {
                SoLuongLay = 0;
            }
            base.OnSaving();
        }

        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("STT")]
        public string STT
        {
            get
            {
                return sTT;
            }
            set
            {
                SetPropertyValue(nameof(STT), ref sTT, value);
            }
        }
        [Browsable(false)]
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số thẻ")]
        public string SoTheRuouStr
        {
            get
            {
                return soTheRuouStr;
            }
            set
            {
                SetPropertyValue(nameof(SoTheRuouStr), ref soTheRuouStr, value);
            }
        }
        [Association("QuanLyRuouGui-ChiTietGuiRuou")]
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số thẻ rượu"), ModelDefault("AllowEdit", "False")]
        public QuanLyRuouGui SoTheRuou
        {
            get
            {
                return soTheRuou;
            }
            set
            {
                SetPropertyValue(nameof(SoTheRuou), ref soTheRuou, value);
            }
        }
        [ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Tên rượu")]
        public DanhMucRuou TenRuou
        {
            get
            {
                // While a card is linked, the card's wine replaces whatever was set through the
                // setter. The copy is written straight to the field without a change notification,
                // and the setter's value is used only while no card is linked.
                if (SoTheRuou != null)
                {
                    tenRuou = SoTheRuou.TenRuou;
                }
                return tenRuou;
            }
            set
            {
                SetPropertyValue(nameof(TenRuou), ref tenRuou, value);
            }
        }
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Tên khách hàng")]
        public string TenKhachHang
        {
            get
            {
                // Same mirroring as TenRuou: the card's customer name wins whenever a card is
                // linked.
                if (SoTheRuou != null)
                {
                    tenKhachHang = SoTheRuou.TenKhachHang;
                }
                return tenKhachHang;
            }
            set
            {
                SetPropertyValue(nameof(TenKhachHang), ref tenKhachHang, value);
            }
        }
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số điện thoại")]
        public string SoDienThoai
        {
            get
            {
                if (SoTheRuou != null)
                {
                    soDienThoai = SoTheRuou.SoDienThoai;
                }
                return soDienThoai;
            }
            set
            {
                SetPropertyValue(nameof(SoDienThoai), ref soDienThoai, value);
            }
        }
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Mã số bàn")]
        public string MaSoBan
        {
            get
            {
                return maSoBan;
            }
            set
            {
                SetPropertyValue(nameof(MaSoBan), ref maSoBan, value);
            }
        }
        /// <summary>
        /// The "%" in the .NET format string multiplies the value by 100 for display, so a stored
        /// 1.5 bottles shows as "150 %" and 0.25 shows as "25 %".
        /// </summary>
        [DetailViewLayout("Chi tiết rượu gửi", 0), ModelDefault("EditMask", "#,##0 %"), ModelDefault("DisplayFormat", "#,##0 %"), XafDisplayName("Số lượng gửi")]
        public double SoLuong
        {
            get
            {
                return soLuong;
            }
            set
            {
                SetPropertyValue(nameof(SoLuong), ref soLuong, value);
            }
        }
        [DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Ngày gửi")]
        public DateTime ThoiGianGui
        {
            get
            {
                return thoiGianGui;
            }
            set
            {
                SetPropertyValue(nameof(ThoiGianGui), ref thoiGianGui, value);
            }
        }

        [NonPersistent, ModelDefault("AllowEdit", "False"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Ngày hết hạn")]
        public DateTime NgayHetHan
        {
            get
            {
                // The property is non-persistent and is read from the card on every access.
                // Without a card it returns the last value set, which is default(DateTime) for a
                // new object.
                if (SoTheRuou != null)
                {
                    ngayHetHan = SoTheRuou.NgayHetHan;
                }
                return ngayHetHan;
            }
            set
            {
                SetPropertyValue(nameof(NgayHetHan), ref ngayHetHan, value);
            }
        }

        [NonPersistent, ModelDefault("AllowEdit", "False"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Ngày mở thẻ")]
        public DateTime NgayMoThe
        {
            get
            {
                if (SoTheRuou != null)
                {
                    ngayMoThe = SoTheRuou.NgayMoThe;
                }
                return ngayMoThe;
            }
            set
            {
                SetPropertyValue(nameof(NgayMoThe), ref ngayMoThe, value);
            }
        }

        [ModelDefault("AllowEdit", "False"), ModelDefault("EditMask", "#,##0 %"), ModelDefault("DisplayFormat", "#,##0 %"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số lượng đã lấy"), ImmediatePostData]
        public double SoLuongLay
        {
            get
            {
                return soLuongLay;
            }
            set
            {
                SetPropertyValue(nameof(SoLuongLay), ref soLuongLay, value);
            }
        }
        [ModelDefault("AllowEdit", "False"), ModelDefault("EditMask", "#,##0 %"), ModelDefault("DisplayFormat", "#,##0 %"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số lượng còn lại"), ImmediatePostData]
        public double SoLuongConLai
        {
            get
            {
                // The remainder is recomputed on every read, so a value given to the setter is
                // replaced on the next read. For example, SoLuong 2.5 minus SoLuongLay 0.75 gives
                // 1.75.
                soLuongConLai = SoLuong - SoLuongLay;
                return soLuongConLai;

            }
            set
            {
                SetPropertyValue(nameof(SoLuongConLai), ref soLuongConLai, value);
            }
        }
        [ModelDefault("AllowEdit", "False"), ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số chai nguyên gửi"), ImmediatePostData]
        public double SoChaiNguyenGui
        {
            get
            {
                // Math.Truncate drops the fraction toward zero, so 2.5 deposited counts as 2 whole
                // bottles.
                soChaiNguyenGui = Math.Truncate(SoLuong);
                return soChaiNguyenGui;
            }
            set
            {
                SetPropertyValue(nameof(SoChaiNguyenGui), ref soChaiNguyenGui, value);
            }
        }
        [ModelDefault("AllowEdit", "False"), ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Số chai nguyên còn lại"), ImmediatePostData]
        public double SoChaiNguyen
        {
            get
            {
                // This counts whole bottles of the remainder, so a remainder of 1.75 gives 1. A
                // negative remainder such as -0.5 truncates to 0.
                soChaiNguyen = Math.Truncate(SoLuongConLai);
                return soChaiNguyen;

            }
            set
            {
                SetPropertyValue(nameof(SoChaiNguyen), ref soChaiNguyen, value);
            }
        }
        [NonPersistent, ModelDefault("AllowEdit", "False"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Nguyên chai"), Browsable(false)]
        public bool NguyenChai
        {
            get
            {
                // The check uses the deposited amount, not the remainder, so 0.5 deposited gives
                // false even though nothing has been taken.
                if (SoLuong >= 1)
                {
                    return true;
                }
                return false;

            }
            set
            {
                SetPropertyValue(nameof(NguyenChai), ref nguyenChai, value);
            }
        }
        [ModelDefault("AllowEdit", "False"), DetailViewLayout("Chi tiết rượu gửi", 0), XafDisplayName("Còn")]
        public bool Con
        {
            get
            {

                // This is true only when the remainder is strictly positive, so a fully taken
                // deposit or an over-taken one gives false.
                if (SoLuongConLai > 0)
                {
                    return true;
                }
                return false;

            }
            set
            {
                SetPropertyValue(nameof(Con), ref con, value);
            }
        }
        [Action(Caption = "Đổi rượu",  ConfirmationMessage = "Bạn chắc chắn chứ?", ImageName = "Attention", AutoCommit = true, Category = "PopupActions")]
        public void DoiRuouActionMethod(DoiRuou doiRuou)
        {
            var soLuongRuouDoi = doiRuou.SoLuongRuouDoi;
            var soLuongRuouDoiToiDa = doiRuou.SoLuongRuouDoiToiDa;
            // An exchange equal to the maximum is allowed, and only a larger value is rejected.
            // The exception stops the action before any object is created.
            if (soLuongRuouDoi > soLuongRuouDoiToiDa)
            {
                throw new UserFriendlyException("Số lượng đổi vượt quá số chai nguyên còn lại: " + soLuongRuouDoiToiDa + " chai.");
            }
            // Rượu khách đổi rời thẻ gửi như một lần trả rượu
            QuanLyLayRuou layRuou = new QuanLyLayRuou(Session);
            // Setting the association adds the take to this record's QuanLyLayRuou history, so the
            // next OnSaving or CapNhatXuatNhapTon includes it in SoLuongLay.
            layRuou.ChiTietGuiRuou = this;
            layRuou.SoLuong = soLuongRuouDoi;
            layRuou.GhiChu = doiRuou.GhiChu;
            // Rượu khách nhận xuất khỏi kho quán như một lần bán
            if (doiRuou.SoLuongKhachNhan > 0)
            {
                // The sale record is created only for a positive received quantity. It takes the
                // customer name from TenKhachHang, which mirrors the linked card when there is
                // one.
                QuanLyBanRuou banRuou = new QuanLyBanRuou(Session);
                banRuou.TenRuou = doiRuou.TenRuouKhachNhan;
                banRuou.SoLuong = doiRuou.SoLuongKhachNhan;
                banRuou.TenKhachHang = TenKhachHang;
                banRuou.NgayBan = DateTime.Now;
                banRuou.GhiChu = doiRuou.GhiChu;
            }
        }

        [Action(Caption = "Cập nhật XNT", ImageName = "Attention", AutoCommit = true)]
        public void CapNhatXuatNhapTonActionMethod()
        {
            // This repeats the OnSaving sum on demand. Because of AutoCommit, the commit that
            // follows the action goes through OnSaving and OnSaved as well.
            if (this.QuanLyLayRuou.Count > 0)
            {
                SoLuongLay = this.QuanLyLayRuou.Sum(a => a.SoLuong);
            }
            else
            {
                SoLuongLay = 0;
            }
        }
        [Action(Caption = "Cập nhật thẻ rượu", ConfirmationMessage = "Are you sure?", ImageName = "Attention", AutoCommit = true)]
        public void CapNhatTheRuouActionMethod()
        {
            // The method does nothing when a card is already linked. Otherwise it searches for a
            // card whose number equals SoTheRuouStr, and a null SoTheRuouStr is searched as an
            // empty string.
            if (SoTheRuou == null)
            {
                QuanLyRuouGui obj = Session.FindObject<QuanLyRuouGui>(DevExpress.Data.Filtering.CriteriaOperator.Parse("[SoTheRuou] = ?", SoTheRuouStr ?? string.Empty));
                if (obj != null)
                {
                    SoTheRuou = obj;
                }
                else
                {
                    // The new card is filled before SoTheRuou is assigned. While no card is
                    // linked, the TenKhachHang and TenRuou getters still return this record's own
                    // values. After the assignment, they would read from the card instead.
                    QuanLyRuouGui QuanLyRuouGuiObj = new QuanLyRuouGui(Session);
                    QuanLyRuouGuiObj.SoTheRuou = SoTheRuouStr;
                    QuanLyRuouGuiObj.TenKhachHang = TenKhachHang;
                    QuanLyRuouGuiObj.TenRuou = TenRuou;
                    SoTheRuou = QuanLyRuouGuiObj;
                }
            }
        }
        /// <summary>
        /// This is the take history that OnSaving and CapNhatXuatNhapTon sum into SoLuongLay. The
        /// delete rule on the class counts the same collection.
        /// </summary>
        [Association("ChiTietGuiRuou-QuanLyLayRuou"), XafDisplayName("Lịch sử trả rượu")]
        public XPCollection<QuanLyLayRuou> QuanLyLayRuou
        {
            get
            {
                return GetCollection<QuanLyLayRuou>(nameof(QuanLyLayRuou));
            }
        }
    }

}
