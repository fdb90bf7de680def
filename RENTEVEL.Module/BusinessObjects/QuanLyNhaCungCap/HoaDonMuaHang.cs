/*
 * Purchase-invoice record linking a supplier (NhaCungCap), a venue (DanhSachQuan), an amount and a
 * note to a set of line items. The lines are HoaDonMuaHangItems objects joined through the
 * "HoaDonMuaHang-HoaDonMuaHangItems" association, and XPO keeps that association in step with each
 * item's back-reference. Before every save, OnSaving replaces SoTien with the sum of the items'
 * ThanhTien whenever at least one item exists. As a result, the stored amount follows the lines
 * rather than manual input.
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
using RENTEVEL.Module.BusinessObjects.Items;

namespace RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap
{
    [DefaultClassOptions]
    [NavigationItem("Quản lý Công nợ")]
    [ImageName("BO_Report")]
    [DefaultProperty("MaHoaDon")]
    [XafDisplayName("Hóa đơn Mua hàng")]
    public class HoaDonMuaHang : MasterBaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        public HoaDonMuaHang(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }

        string maHoaDon;
        [XafDisplayName("Mã hóa đơn"), DetailViewLayout("Thông tin hóa đơn")]
        public string MaHoaDon
        {
            get
            {
                return maHoaDon;
            }
            set
            {
                SetPropertyValue(nameof(MaHoaDon), ref maHoaDon, value);
            }
        }
        NhaCungCap nhaCungCap;
        [XafDisplayName("Mã nhà cung cấp"), DetailViewLayout("Thông tin hóa đơn")]
        public NhaCungCap NhaCungCap
        {
            get
            {
                return nhaCungCap;
            }
            set
            {
                SetPropertyValue(nameof(NhaCungCap), ref nhaCungCap, value);
            }
        }

        RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh.DanhSachQuan tenQuan;
        [XafDisplayName("Tên quán"), DetailViewLayout("Thông tin hóa đơn")]
        public RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh.DanhSachQuan TenQuan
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

        decimal soTien;
        [XafDisplayName("Số tiền"), DetailViewLayout("Thông tin hóa đơn")]
        public decimal SoTien
        {
            get
            {
                return soTien;
            }
            set
            {
                SetPropertyValue(nameof(SoTien), ref soTien, value);
            }
        }

        string ghiChu;
        [XafDisplayName("Ghi chú"), DetailViewLayout("Thông tin hóa đơn")]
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
        /// GetCollection returns the association collection, which XPO loads on first access. The
        /// association name must match the one on the HoaDonMuaHangItems side for XPO to pair the
        /// two ends.
        /// </summary>
        [XafDisplayName("Chi tiết hàng hóa")]
        [Association("HoaDonMuaHang-HoaDonMuaHangItems")]
        public XPCollection<HoaDonMuaHangItems> HoaDonMuaHangItems
        {
            get { return GetCollection<HoaDonMuaHangItems>(nameof(HoaDonMuaHangItems)); }
        }

        /// <summary>
        /// Runs when the session saves this invoice. For example, two lines with ThanhTien 150 and
        /// 50 set SoTien to 200, whatever was typed. With no lines, the sum is skipped and the
        /// typed SoTien is kept, so an invoice can be saved without items.
        /// </summary>
        protected override void OnSaving()
        {
            if (HoaDonMuaHangItems.Count > 0)
            {
                decimal total = HoaDonMuaHangItems.Sum(a => a.ThanhTien);
                // Assigns only when the total differs, so a matching amount leaves the property
                // untouched.
                if (SoTien != total)
                {
                    this.SoTien = total;
                }
            }
            // The base call comes after the total is set, so the saved data carries the
            // recalculated amount.
            base.OnSaving();
        }
    }
}
