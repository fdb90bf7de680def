/*
 * Non-persistent XAF input that pairs a source DanhMucRuou and a quantity with a target
 * DanhMucRuou, a quantity and a note. Nothing in this class stores or applies the values.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    [DomainComponent, NonPersistent, XafDisplayName("Đổi rượu")]
    public class DoiRuou
    {
        /// <summary>
        /// Seeds the read-only fields from the given ChiTietGuiRuou, so the caller must pass a
        /// non-null instance. Its SoChaiNguyen becomes the maximum shown beside the editable
        /// quantity, but this class does not check the entered quantity against it.
        /// </summary>
        public DoiRuou(ChiTietGuiRuou chiTietGuiRuou)
        {
            this.TenRuouKhachDoi = chiTietGuiRuou.TenRuou;
            this.SoLuongRuouDoiToiDa = chiTietGuiRuou.SoChaiNguyen;
        }


        [DetailViewLayout("Chi tiết đổi rượu")]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Tên rượu khách đổi")]
        public DanhMucRuou TenRuouKhachDoi { get; set; }


        [DetailViewLayout("Chi tiết đổi rượu")]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Số lượng đổi tối đa")]
        public double SoLuongRuouDoiToiDa { get; set; }


        [DetailViewLayout("Chi tiết đổi rượu")]
        [XafDisplayName("Số lượng đổi")]
        public double SoLuongRuouDoi { get; set; }


        [DetailViewLayout("Chi tiết đổi rượu")]
        [XafDisplayName("Tên rượu khách nhận")]
        public DanhMucRuou TenRuouKhachNhan { get; set; }


        [DetailViewLayout("Chi tiết đổi rượu")]
        [XafDisplayName("Số lượng nhận")]
        public double SoLuongKhachNhan { get; set; }

        [DetailViewLayout("Chi tiết đổi rượu")]
        [XafDisplayName("Ghi chú")]
        public string GhiChu { get; set; }


    }
}
