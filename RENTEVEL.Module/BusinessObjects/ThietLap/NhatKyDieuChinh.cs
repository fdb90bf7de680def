/*
 * Records a stock adjustment for one catalog wine: its LoaiDieuChinh type, a whole-number quantity
 * and a note. The association name pairs TenRuou with a matching collection on DanhMucRuou, so
 * each entry appears in that wine's adjustment list. The list view opens with a detail view beside
 * it and offers no inline new-item row.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;

namespace RENTEVEL.Module.BusinessObjects.ThietLap
{
    /// <summary>
    /// The false and NewItemRowPosition.None options turn off inline editing and row-level
    /// creation, so entries are created through the detail view.
    /// </summary>
    [DefaultClassOptions, ImageName("BO_Report")]
    [DefaultListViewOptions(MasterDetailMode.ListViewAndDetailView, false, NewItemRowPosition.None)]
    [XafDisplayName("Nhật ký điều chỉnh")]
    public class NhatKyDieuChinh : MasterBaseObject
    {
        public NhatKyDieuChinh(Session session) : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        DanhMucRuou tenRuou;
        LoaiDieuChinh loaiDieuChinh;
        int soLuong;
        string ghiChu;
        /// <summary>
        /// Setting this link adds the entry to the chosen wine's adjustment collection on the other
        /// side of the association.
        /// </summary>
        [Association("DanhMucRuou-NhatKyDieuChinh"), XafDisplayName("Danh mục rượu")]
        public DanhMucRuou TenRuou
        {
            get
            {
                return tenRuou;
            }
            set
            {
                SetPropertyValue(nameof(TenRuou), ref tenRuou, value);
            }
        }
        [XafDisplayName("Loại điều chỉnh")]
        public LoaiDieuChinh LoaiDieuChinh
        {
            get
            {
                return loaiDieuChinh;
            }
            set
            {
                SetPropertyValue(nameof(LoaiDieuChinh), ref loaiDieuChinh, value);
            }
        }
        /// <summary>
        /// Quantities here are integers, unlike the fractional bottle amounts on ChiTietGuiRuou, so
        /// an adjustment counts whole units only.
        /// </summary>
        [XafDisplayName("Số lượng")]
        public int SoLuong
        {
            get
            {
                return soLuong;
            }
            set
            {
                SetPropertyValue(nameof(SoLuong), ref soLuong, value);
            }
        }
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
