/*
 * Defines a persisted sale record for one DanhMucRuou item, with quantity, customer text, sale
 * date and note, and an optional link to a NhapKhoRuou lot. The KiemKhoRuou totals read these
 * records by NgayBan and TenRuou. After each save, OnSaved calls CapNhatTonKhoLenDynamoDB on the
 * current item and, when TenRuou was changed, on the item held in tenRuouTruoc.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;
using System.ComponentModel;

namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [XafDisplayName("Xuất rượu")]
    [NavigationItem("Kho")]
    public class QuanLyBanRuou : MasterBaseObject
    {
        public QuanLyBanRuou(Session session) : base(session) { }
        public override void AfterConstruction() { base.AfterConstruction(); }
        /// <summary>
        /// The order matches NhapKhoRuou: base save, then the current item, then the earlier item
        /// if it differs. Finally tenRuouTruoc is reset so the next edit starts fresh.
        /// </summary>
        protected override void OnSaved()
        {
            base.OnSaved();

            // Kiểm tra TenRuou tồn tại
            if (this.TenRuou != null)
            {
                // Gọi phương thức để cập nhật tồn kho trên DynamoDB
                TenRuou.CapNhatTonKhoLenDynamoDB();
            }
            // Rượu trước khi đổi (hoặc khi xoá) cũng cập nhật lại tồn kho
            if (tenRuouTruoc != null && tenRuouTruoc != TenRuou)
            {
                tenRuouTruoc.CapNhatTonKhoLenDynamoDB();
            }
            tenRuouTruoc = null;
        }
        [DetailViewLayout("Thông tin bán rượu", 0), XafDisplayName("Tên rượu"), Association("DanhMucRuou-QuanLyBanRuou")]
        public DanhMucRuou TenRuou
        {
            get { return tenRuou; }
            // Only the first old value since the last save is kept. Repeated changes before saving
            // still refresh the item the record had originally.
            set { if (tenRuouTruoc == null) tenRuouTruoc = tenRuou; SetPropertyValue(nameof(TenRuou), ref tenRuou, value); }
        }
        /// <summary>
        /// The lot link is hidden from views by Browsable(false). It is the many side of the
        /// association whose collection is NhapKhoRuou.QuanLyBanRuou.
        /// </summary>
        [Browsable(false), DetailViewLayout("Thông tin bán rượu", 0), XafDisplayName("Mã lô"), Association("NhapKhoRuou-QuanLyBanRuou")]
        public NhapKhoRuou MaLo
        {
            get { return maLo; }
            set { SetPropertyValue(nameof(MaLo), ref maLo, value); }
        }

        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin bán rượu", 0), XafDisplayName("Số lượng")]
        public double SoLuong
        {
            get { return soLuong; }
            set { SetPropertyValue(nameof(SoLuong), ref soLuong, value); }
        }


        /// <summary>
        /// The value is stored in a column named TenKhachHangStr instead of one named after the
        /// property. The setter passes the literal property name for change notification.
        /// </summary>
        [DetailViewLayout("Thông tin bán rượu", 0), XafDisplayName("Khách hàng"), Persistent("TenKhachHangStr")]
        public string TenKhachHang
        {
            get { return tenKhachHang; }
            set { SetPropertyValue("TenKhachHang", ref tenKhachHang, value); }
        }

        [DetailViewLayout("Thông tin bán rượu", 0), XafDisplayName("Ngày bán")]
        public DateTime NgayBan
        {
            get { return ngayBan; }
            set { SetPropertyValue(nameof(NgayBan), ref ngayBan, value); }
        }
        [DetailViewLayout("Thông tin bán rượu", 0), XafDisplayName("Ghi chú"), Size(100)]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue(nameof(GhiChu), ref ghiChu, value); }
        }

        private string ghiChu;
        private string tenKhachHang;
        private double soLuong;
        private DateTime ngayBan;
        private DanhMucRuou tenRuou;
        private DanhMucRuou tenRuouTruoc;
        private NhapKhoRuou maLo;
    }
}
