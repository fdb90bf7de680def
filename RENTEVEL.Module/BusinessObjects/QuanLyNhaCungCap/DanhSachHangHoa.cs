/*
 * Defines a persistent goods-item record holding a code, name, unit of measure, category and note,
 * listed under the "Quản lý Công nợ" navigation group. Each setter goes through SetPropertyValue,
 * so XPO tracks the change and writes the value when the session is saved. No property is
 * computed, and the class adds no logic on save or on creation.
 */
using System.Linq;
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
    /// Derives from BaseObject, so its key is the Guid Oid that BaseObject supplies, unlike the
    /// other records in this module, which derive from MasterBaseObject.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Công nợ")]
    [ImageName("BO_Report")]
    [XafDisplayName("Danh sách Hàng hóa")]
    public class DanhSachHangHoa : BaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        /// <summary>
        /// XPO needs this Session constructor to load and create instances; the session is the unit
        /// of work the object belongs to and saves with.
        /// </summary>
        public DanhSachHangHoa(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();

            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }
        int maHangHoa;
        /// <summary>
        /// With the display format "(00)-0000", the integer is padded to six digits and split by
        /// the literals. For example, 123456 shows as (12)-3456 and 42 shows as (00)-0042.
        /// </summary>
        [ModelDefault("EditMask", "(00)-0000")]
        [ModelDefault("DisplayFormat", "(00)-0000")]
        [XafDisplayName("Mã hàng hóa")]
        public int MaHangHoa
        {
            get
            {
                return maHangHoa;
            }
            set
            {
                SetPropertyValue(nameof(MaHangHoa), ref maHangHoa, value);
            }
        }

        string tenHangHoa;
        [XafDisplayName("Tên hàng hóa")]
        public string TenHangHoa
        {
            get
            {
                return tenHangHoa;
            }
            set
            {
                SetPropertyValue(nameof(TenHangHoa), ref tenHangHoa, value);
            }
        }
        string donViTinh;
        [XafDisplayName("Đơn vị tính")]
        public string DonViTinh
        {
            get
            {
                return donViTinh;
            }
            set
            {
                SetPropertyValue(nameof(DonViTinh), ref donViTinh, value);
            }
        }
        /// <summary>
        /// Stores the category reference exactly as assigned; nothing in this class validates it or
        /// derives it from other fields.
        /// </summary>
        PhanLoaiHangHoa phanLoaiHangHoa;
        [XafDisplayName("Loại hàng hóa")]
        public PhanLoaiHangHoa PhanLoaiHangHoa
        {
            get
            {
                return phanLoaiHangHoa;
            }
            set
            {
                SetPropertyValue(nameof(PhanLoaiHangHoa), ref phanLoaiHangHoa, value);
            }
        }
        string ghiChu;
        [XafDisplayName("Ghi chú")]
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
    }
}
