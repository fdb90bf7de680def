/*
 * Venue record with a numeric code, a name and a note, listed under the "Quản lý Tài chính"
 * navigation group. Its NhatKyThuChi collection gathers the cash-book entries whose TenQuan points
 * here, through the "DanhSachQuan-NhatKyThuChi" association. Sales and purchase invoices also
 * reference venues, but through plain links that add nothing to this collection.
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

namespace RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh
{
    /// <summary>
    /// DefaultProperty TenQuan is the text that HoaDonBanHang, HoaDonMuaHang and NhatKyThuChi show
    /// in their venue fields.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem(true, GroupName = "Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [DefaultProperty("TenQuan")]
    [XafDisplayName("Danh sách quán")]
    public class DanhSachQuan : MasterBaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        public DanhSachQuan(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }
        
        int maQuan;
        /// <summary>
        /// The mask "000" pads the code to three digits, so 7 shows as 007. RuleUniqueValue makes
        /// validation on save reject a second venue with the same MaQuan.
        /// </summary>
        [ModelDefault("EditMask", "000")]
        [ModelDefault("DisplayFormat", "000")]
        [XafDisplayName("Mã quán"), DetailViewLayout("Thông tin quán"), RuleUniqueValue]
        public int MaQuan
        {
            get
            {
                return maQuan;
            }
            set
            {
                SetPropertyValue(nameof(MaQuan), ref maQuan, value);
            }
        }

        string tenQuan;
        [XafDisplayName("Tên quán"), DetailViewLayout("Thông tin quán")]
        public string TenQuan
        {
            get
            {
                return tenQuan;
            }
            set
            {
                SetPropertyValue(nameof(TenQuan), ref tenQuan, value);
            }
        }

        string ghiChu;
        [XafDisplayName("Ghi chú"), DetailViewLayout("Thông tin quán")]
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
        /// The association name must match NhatKyThuChi.TenQuan's exactly; setting that reference
        /// on an entry adds the entry here.
        /// </summary>
        [XafDisplayName("Số quỹ")]
        [Association("DanhSachQuan-NhatKyThuChi")]
        public XPCollection<NhatKyThuChi> NhatKyThuChi
        {
            get { return GetCollection<NhatKyThuChi>(nameof(NhatKyThuChi)); }
        }
    }
}
