/*
 * Business-activity record that holds only a name plus the cash-book entries tagged with it. It
 * acts as a category for NhatKyThuChi: setting an entry's HoatDongKinhDoanh adds the entry to this
 * record's collection through the "HoatDongKinhDoanh-NhatKyThuChi" association, and XPO keeps both
 * ends consistent.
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
    /// ListViewOnly shows the list without a side detail pane, false turns off in-place editing in
    /// the list, and NewItemRowPosition.None hides the new-item row. Together these mean activities
    /// are created and edited through a detail view.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [DefaultProperty("TenHoatDong")]
    [XafDisplayName("Hoạt động kinh doanh")]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, false, NewItemRowPosition.None)]
    public class HoatDongKinhDoanh : MasterBaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        public HoatDongKinhDoanh(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }

        string tenHoatDong;
        [XafDisplayName("Tên hoạt động")]
        public string TenHoatDong
        {
            get
            {
                return tenHoatDong;
            }
            set
            {
                SetPropertyValue(nameof(TenHoatDong), ref tenHoatDong, value);
            }
        }

        [XafDisplayName("Số quỹ")]
        [Association("HoatDongKinhDoanh-NhatKyThuChi")]
        public XPCollection<NhatKyThuChi> NhatKyThuChi
        {
            get { return GetCollection<NhatKyThuChi>(nameof(NhatKyThuChi)); }
        }
    }
}
