/*
 * Stores a NhaCungCap record of five text fields and lists the NhatKyThuChi entries that point at
 * it. The list is the many side of the NhaCungCap-NhatKyThuChi association. Setting an entry's
 * NhaCungCap, as GoogleDocsImporterItems does when it creates or updates an entry, makes that
 * entry appear here. TenNhaCungCap is the default property, so it is the text shown when a
 * NhaCungCap is picked or displayed as a reference.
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
    /// <summary>
    /// The list view opens without a detail panel beside it and without an inline new-item row.
    /// </summary>
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [DefaultProperty("TenNhaCungCap")]
    [XafDisplayName("Nhà cung cấp")]
    [NavigationItem("Quản lý Công nợ")]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, false, NewItemRowPosition.None)]
    public class NhaCungCap : MasterBaseObject
    {
        public NhaCungCap(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        private string maNhaCungCap;
        [XafDisplayName("Mã nhà cung cấp")]
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        public string MaNhaCungCap
        {
            get { return maNhaCungCap; }
            set { SetPropertyValue("MaNhaCungCap", ref maNhaCungCap, value); }
        }

        private string tenNhaCungCap;
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        [XafDisplayName("Tên nhà cung cấp")]
        public string TenNhaCungCap
        {
            get { return tenNhaCungCap; }
            set { SetPropertyValue("TenNhaCungCap", ref tenNhaCungCap, value); }
        }

        private string maSoThue;
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        [XafDisplayName("Mã số thuế")]
        public string MaSoThue
        {
            get { return maSoThue; }
            set { SetPropertyValue("MaSoThue", ref maSoThue, value); }
        }

        private string diaChi;
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        [XafDisplayName("Địa chỉ")]
        public string DiaChi
        {
            get { return diaChi; }
            set { SetPropertyValue("DiaChi", ref diaChi, value); }
        }

        private string ghiChu;
        [DetailViewLayout("Thông tin nhà cung cấp", 0)]
        [XafDisplayName("Ghi chú")]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }

        /// <summary>
        /// Shown on its own tab in the detail view; XPO fills it with the entries whose NhaCungCap
        /// reference is this record.
        /// </summary>
        [Association("NhaCungCap-NhatKyThuChi")]
        [DetailViewLayout(LayoutGroupType.TabbedGroup)]
        [XafDisplayName("Số quỹ")]
        public XPCollection<BusinessObjects.QuanLyTaiChinh.NhatKyThuChi> NhatKyThuChi
        {
            get
            {
                return GetCollection<BusinessObjects.QuanLyTaiChinh.NhatKyThuChi>("NhatKyThuChi");
            }
        }
    }
}
