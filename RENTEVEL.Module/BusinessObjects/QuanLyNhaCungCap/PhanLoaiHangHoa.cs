/*
 * A PhanLoaiHangHoa record holds a single text field, TenPhanLoai, which is also the text shown
 * when the record is referenced elsewhere; it adds no behaviour beyond storing that name.
 */
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [NavigationItem("Quản lý Công nợ")]
    [XafDisplayName("Phân loại hàng hóa")]
    [DefaultProperty("TenPhanLoai")]
    public class PhanLoaiHangHoa : MasterBaseObject
    {
        public PhanLoaiHangHoa(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private string tenPhanLoai;

        [XafDisplayName("Tên phân loại")]
        public string TenPhanLoai
        {
            get { return tenPhanLoai; }
            set { SetPropertyValue("TenPhanLoai", ref tenPhanLoai, value); }
        }
    }
}
