using DevExpress.ExpressApp.DC;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    [DomainComponent, DevExpress.Xpo.NonPersistent, DevExpress.ExpressApp.DC.XafDisplayName("Đổi rượu")]
    public class DoiRuou
    {
        public DoiRuou(ChiTietGuiRuou chiTietGuiRuou)
        {
            this.TenRuouKhachDoi = chiTietGuiRuou.TenRuou;
            this.SoLuongRuouDoiToiDa = chiTietGuiRuou.SoChaiNguyen;
        }


        [DevExpress.ExpressApp.Model.DetailViewLayoutAttribute("Chi tiết đổi rượu")]
        [DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Tên rượu khách đổi")]
        public DanhMucRuou TenRuouKhachDoi { get; set; }


        [DevExpress.ExpressApp.Model.DetailViewLayoutAttribute("Chi tiết đổi rượu")]
        [DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Số lượng đổi tối đa")]
        public double SoLuongRuouDoiToiDa { get; set; }


        [DevExpress.ExpressApp.Model.DetailViewLayoutAttribute("Chi tiết đổi rượu")]
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Số lượng đổi")]
        public double SoLuongRuouDoi { get; set; }


        [DevExpress.ExpressApp.Model.DetailViewLayoutAttribute("Chi tiết đổi rượu")]
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Tên rượu khách nhận")]
        public DanhMucRuou TenRuouKhachNhan { get; set; }


        [DevExpress.ExpressApp.Model.DetailViewLayoutAttribute("Chi tiết đổi rượu")]
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Số lượng nhận")]
        public double SoLuongKhachNhan { get; set; }

        [DevExpress.ExpressApp.Model.DetailViewLayoutAttribute("Chi tiết đổi rượu")]
        [DevExpress.ExpressApp.DC.XafDisplayNameAttribute("Ghi chú")]
        public string GhiChu { get; set; }


    }
}
