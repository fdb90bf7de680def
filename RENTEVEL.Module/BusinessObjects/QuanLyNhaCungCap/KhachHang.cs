/*
 * Customer record with a code, name, phone number and note in a "Thông tin khách hàng" group, plus
 * the cash-book entries (NhatKyThuChi) that reference this customer. The collection is the many
 * end of the "KhachHang-NhatKyThuChi" association, whose other end is NhatKyThuChi.KhachHang. XPO
 * keeps both ends in step, so setting an entry's KhachHang adds it here, and removing it here
 * clears that reference. The record has no computed values and no save logic.
 */
using System.Linq;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.Model;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap
{
    /// <summary>
    /// DefaultProperty TenKhachHang makes the customer name, not the code, the text shown wherever
    /// a customer is picked, for example in HoaDonBanHang.KhachHang.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Công nợ")]
    [ImageName("BO_Report")]
    [DefaultProperty("TenKhachHang")]
    [XafDisplayName("Khách hàng")]
    public class KhachHang : MasterBaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        public KhachHang(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }

        /// <summary>
        /// Unlike MaQuan and SoTaiKhoan, this code carries no RuleUniqueValue, so duplicate
        /// customer codes pass validation.
        /// </summary>
        string maKhachHang;
        [XafDisplayName("Mã khách hàng"), DetailViewLayout("Thông tin khách hàng")]
        public string MaKhachHang
        {
            get
            {
                return maKhachHang;
            }
            set
            {
                SetPropertyValue(nameof(MaKhachHang), ref maKhachHang, value);
            }
        }
        string tenKhachHang;
        [XafDisplayName("Tên khách hàng"), DetailViewLayout("Thông tin khách hàng")]
        public string TenKhachHang
        {
            get
            {
                return tenKhachHang;
            }
            set
            {
                SetPropertyValue(nameof(TenKhachHang), ref tenKhachHang, value);
            }
        }
        /// <summary>
        /// Kept as free text, with no format or length check.
        /// </summary>
        string soDienThoai;
        [XafDisplayName("Số điện thoại"), DetailViewLayout("Thông tin khách hàng")]
        public string SoDienThoai
        {
            get
            {
                return soDienThoai;
            }
            set
            {
                SetPropertyValue(nameof(SoDienThoai), ref soDienThoai, value);
            }
        }

        string ghiChu;
        [XafDisplayName("Ghi chú"), DetailViewLayout("Thông tin khách hàng")]
        public string GhiChu
        {
            get
            {
                return ghiChu;
            }
            set
            {
                SetPropertyValue(nameof(GhiChu), ref ghiChu, value);
            }
        }

        /// <summary>
        /// SeparateTabbedGroup places the entries on their own tab in the detail view. The type is
        /// fully qualified because NhatKyThuChi lives in the QuanLyTaiChinh namespace.
        /// </summary>
        [XafDisplayName("Số quỹ"), DetailViewLayout(LayoutGroupType.SeparateTabbedGroup)]
        [Association("KhachHang-NhatKyThuChi")]
        public XPCollection<RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh.NhatKyThuChi> NhatKyThuChi
        {
            get { return GetCollection<RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh.NhatKyThuChi>(nameof(NhatKyThuChi)); }
        }
    }
}
