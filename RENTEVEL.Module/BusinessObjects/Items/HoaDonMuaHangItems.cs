/*
 * One line of a HoaDonMuaHang: it points at its parent through an association, picks a
 * DanhSachHangHoa record, and stores SoLuong, DonGia and GhiChu. Two getters compute their value
 * on read: TenHangHoa copies the name from the chosen DanhSachHangHoa, and ThanhTien multiplies
 * SoLuong by DonGia. The list opens with a detail view beside it and no inline new-item row.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap;

namespace RENTEVEL.Module.BusinessObjects.Items
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [NavigationItem("Items")]
    [XafDisplayName("Danh sách hàng hóa trên Hóa đơn")]
    [DefaultListViewOptions(MasterDetailMode.ListViewAndDetailView, false, NewItemRowPosition.None)]
    public class HoaDonMuaHangItems : MasterBaseObject
    {
        public HoaDonMuaHangItems(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Parent link, hidden in the detail view; the association name ties it to the matching
        /// item collection on HoaDonMuaHang.
        /// </summary>
        private HoaDonMuaHang maHoaDon;
        [XafDisplayName("Mã hóa đơn")]
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [VisibleInDetailView(false)]
        [Association("HoaDonMuaHang-HoaDonMuaHangItems")]
        public HoaDonMuaHang MaHoaDon
        {
            get { return maHoaDon; }
            set { SetPropertyValue("MaHoaDon", ref maHoaDon, value); }
        }

        private DanhSachHangHoa maHangHoa;
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Mã hàng hóa")]
        public DanhSachHangHoa MaHangHoa
        {
            get { return maHangHoa; }
            set { SetPropertyValue("MaHangHoa", ref maHangHoa, value); }
        }

        /// <summary>
        /// Not stored. While MaHangHoa is set, every read refreshes the field from it; only without
        /// a MaHangHoa does the last value given to the setter come back.
        /// </summary>
        private string tenHangHoa;
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Tên hàng hóa")]
        [NonPersistent]
        [ModelDefault("AllowEdit", "False")]
        public string TenHangHoa
        {
            get
            {
                if (MaHangHoa != null)
                {
                    tenHangHoa = MaHangHoa.TenHangHoa;
                }
                return tenHangHoa;
            }
            set { SetPropertyValue("TenHangHoa", ref tenHangHoa, value); }
        }

        private double soLuong;
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Mã hàng hóa")]
        public double SoLuong
        {
            get { return soLuong; }
            set { SetPropertyValue("SoLuong", ref soLuong, value); }
        }

        private decimal donGia;
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Đơn giá")]
        public decimal DonGia
        {
            get { return donGia; }
            set { SetPropertyValue("DonGia", ref donGia, value); }
        }

        private decimal thanhTien;
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Thành tiền")]
        public decimal ThanhTien
        {
            // Recomputed on every read, so a value assigned through the setter is replaced at the
            // next read. Example: SoLuong 2.5 and DonGia 40000 give 100000. The double-to-decimal
            // cast throws OverflowException if SoLuong is NaN, infinite or outside the decimal
            // range.
            get
            {            
                thanhTien = (decimal)SoLuong * DonGia;
                
                return thanhTien; 
            }
            set { SetPropertyValue("ThanhTien", ref thanhTien, value); }
        }



        private string ghiChu;
        [DetailViewLayout("Thông tin hàng hóa", 0)]
        [XafDisplayName("Ghi chú")]
        public string GhiChu
        {
            get { return ghiChu; }
            set { SetPropertyValue("GhiChu", ref ghiChu, value); }
        }
    }
}
