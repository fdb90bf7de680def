/*
 * Defines a persisted intake record for one DanhMucRuou item: lot code, intake date, quantity,
 * quantity sold, quantity remaining and a note. Each record links to the QuanLyBanRuou records
 * that reference it through MaLo. After every save it calls CapNhatTonKhoLenDynamoDB on the
 * current item and, if TenRuou was changed, also on the previous item. The TenRuou setter and
 * OnSaved share the tenRuouTruoc field for this.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using System;

namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [XafDisplayName("Nhập rượu")]
    [NavigationItem("Kho")]
    public class NhapKhoRuou : MasterBaseObject
    {
        public NhapKhoRuou(Session session)
            : base(session)
        {

        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        /// <summary>
        /// The base save runs first, then the current item is refreshed. The earlier item is
        /// refreshed only when it differs from the current one, so an unchanged item is not
        /// refreshed twice. Clearing tenRuouTruoc at the end means the next edit captures a new
        /// earlier value.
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
        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Mã lô"), Size(100)]
        public string MaLo
        {
            get { return maLo; }
            set { SetPropertyValue(nameof(MaLo), ref maLo, value); }
        }
        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Ngày nhập kho")]
        public DateTime NgayNhapKho
        {
            get { return ngayNhapKho; }
            set { SetPropertyValue(nameof(NgayNhapKho), ref ngayNhapKho, value); }
        }

        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Tên rượu"), Association("DanhMucRuou-NhapKhoRuou")]
        public DanhMucRuou TenRuou
        {
            get { return tenRuou; }
            // The old value is captured only if nothing is held yet. If TenRuou changes from A to
            // B to C before a save, tenRuouTruoc stays A, the value the record had before these
            // edits.
            set { if (tenRuouTruoc == null) tenRuouTruoc = tenRuou; SetPropertyValue(nameof(TenRuou), ref tenRuou, value); }
        }
        /// <summary>
        /// The edit mask and display format group thousands and append the unit text, so 1200 shows
        /// as "1,200 chai".
        /// </summary>
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Số lượng nhập")]
        public double SoLuong
        {
            get { return soLuong; }
            set { SetPropertyValue(nameof(SoLuong), ref soLuong, value); }
        }
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Số lượng đã bán")]
        public double SoLuongDaBan
        {
            get { return soLuongDaBan; }
            set { SetPropertyValue(nameof(SoLuongDaBan), ref soLuongDaBan, value); }
        }
        /// <summary>
        /// The getter returns the stored field as is and does not derive it from SoLuong and
        /// SoLuongDaBan.
        /// </summary>
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Số lượng còn lại")]
        public double SoLuongConLai
        {
            get {
                return soLuongConLai;
            }
            set { SetPropertyValue(nameof(SoLuongConLai), ref soLuongConLai, value); }
        }

        [DetailViewLayout("Thông tin nhập rượu", 0), XafDisplayName("Ghi chú"), Size(100)]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue(nameof(GhiChu), ref ghiChu, value); }
        }
        /// <summary>
        /// This is the one-to-many side of the MaLo association declared on QuanLyBanRuou. XPO
        /// fills the collection through GetCollection.
        /// </summary>
        [Association("NhapKhoRuou-QuanLyBanRuou"), XafDisplayName("Chi tiết bán")]
        public XPCollection<QuanLyBanRuou> QuanLyBanRuou
        {
            get { return GetCollection<QuanLyBanRuou>(nameof(QuanLyBanRuou)); }
        }
        private string ghiChu;
        private string maLo;
        private double soLuongConLai;
        private double soLuong;
        private double soLuongDaBan;
        private DateTime ngayNhapKho;
        private DanhMucRuou tenRuou;
        private DanhMucRuou tenRuouTruoc;
    }
}
