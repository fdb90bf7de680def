/*
 * Cash-book entry recording one receipt or payment of SoTien at ThoiGianThucHien. PhanLoai
 * classifies it, and it can optionally be tied to a venue, bank account, supplier, customer and
 * business activity. Each of those five references is the single end of a named association, so
 * the entry appears in the NhatKyThuChi collection of DanhSachQuan, DanhSachTaiKhoan, NhaCungCap,
 * KhachHang or HoatDongKinhDoanh. DanhSachTaiKhoan.ActionMethod reads SoTien and PhanLoai from
 * these entries to build its totals. MaDoiTuong is derived from the timestamp on each read and
 * serves as the entry's display text.
 */
using System;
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
    /// ListViewOnly with true and NewItemRowPosition.Top makes the list editable in place, with a
    /// new-item row at the top, so entries can be typed straight into the grid.
    /// </summary>
    [DefaultClassOptions]
    [NavigationItem("Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [DefaultProperty("MaDoiTuong")]
    [XafDisplayName("Sổ quỹ chung")]
    [DefaultListViewOptions(MasterDetailMode.ListViewOnly, true, NewItemRowPosition.Top)]
    public class NhatKyThuChi : MasterBaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        public NhatKyThuChi(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }

        /// <summary>
        /// Hidden in both list and detail views, yet as the DefaultProperty it is the text shown
        /// when an entry appears as a reference or in a view title.
        /// </summary>
        string maDoiTuong;
        [XafDisplayName("Mã đối tượng"), DetailViewLayout("Thông tin thu chi")]
        [VisibleInListView(false), VisibleInDetailView(false)]
        public string MaDoiTuong
        {
            get
            {
                // An unset DateTime equals DateTime.MinValue and yields the placeholder text. Any
                // later time yields a 14-digit year-month-day-hour-minute-second string, so two
                // entries with the same timestamp share a caption.
                if (ThoiGianThucHien > DateTime.MinValue)
                {
                    // Rebuilt on every read and written straight to the field, so a value given to
                    // the setter never survives the next get and no change notification is raised.
                    maDoiTuong = ThoiGianThucHien.ToString("yyyyMMddHHmmss");
                }
                else
                {
                    maDoiTuong = "chưa xác định";
                }
                return maDoiTuong;
            }
            set
            {
                SetPropertyValue(nameof(MaDoiTuong), ref maDoiTuong, value);
            }
        }

        /// <summary>
        /// Pairs with DanhSachQuan.NhatKyThuChi; the association name must be identical on both
        /// ends.
        /// </summary>
        DanhSachQuan tenQuan;
        [XafDisplayName("Tên quán"), DetailViewLayout("Thông tin thu chi")]
        [Association("DanhSachQuan-NhatKyThuChi")]
        public DanhSachQuan TenQuan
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

        /// <summary>
        /// Setting this adds the entry to DanhSachTaiKhoan.NhatKyThuChi. That account's TongThu and
        /// TongChi stay unchanged until its "Cập nhật số tồn" action is run again.
        /// </summary>
        DanhSachTaiKhoan soTaiKhoan;
        [XafDisplayName("Số tài khoản"), DetailViewLayout("Thông tin thu chi")]
        [Association("DanhSachTaiKhoan-NhatKyThuChi")]
        public DanhSachTaiKhoan SoTaiKhoan
        {
            get
            {
                return soTaiKhoan;
            }
            set
            {
                SetPropertyValue(nameof(SoTaiKhoan), ref soTaiKhoan, value);
            }
        }

        DateTime thoiGianThucHien;
        /// <summary>
        /// The mask shows only day, month and year, but whatever time part the stored value holds
        /// still goes into MaDoiTuong.
        /// </summary>
        [ModelDefault("EditMask", "dd/MM/yyyy")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [XafDisplayName("Thời gian thực hiện"), DetailViewLayout("Thông tin thu chi")]
        public DateTime ThoiGianThucHien
        {
            get
            {
                return thoiGianThucHien;
            }
            set
            {
                SetPropertyValue(nameof(ThoiGianThucHien), ref thoiGianThucHien, value);
            }
        }

        string noiDung;
        [XafDisplayName("Nội dung"), DetailViewLayout("Thông tin thu chi")]
        public string NoiDung
        {
            get
            {
                return noiDung;
            }
            set
            {
                SetPropertyValue(nameof(NoiDung), ref noiDung, value);
            }
        }

        /// <summary>
        /// Whether the amount counts as a receipt or a payment comes from PhanLoai; ActionMethod
        /// adds SoTien as stored, with no sign check.
        /// </summary>
        decimal soTien;
        [XafDisplayName("Số tiền"), DetailViewLayout("Thông tin thu chi")]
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

        /// <summary>
        /// Only PhanLoaiThuChi.Thu and PhanLoaiThuChi.Chi are counted by
        /// DanhSachTaiKhoan.ActionMethod; an entry left at any other value is skipped.
        /// </summary>
        PhanLoaiThuChi phanLoai;
        [XafDisplayName("Phân loại"), DetailViewLayout("Thông tin thu chi")]
        public PhanLoaiThuChi PhanLoai
        {
            get
            {
                return phanLoai;
            }
            set
            {
                SetPropertyValue(nameof(PhanLoai), ref phanLoai, value);
            }
        }

        /// <summary>
        /// Fully qualified because NhaCungCap lives in QuanLyNhaCungCap; the link pairs with a
        /// collection on NhaCungCap under "NhaCungCap-NhatKyThuChi".
        /// </summary>
        RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap.NhaCungCap nhaCungCap;
        [XafDisplayName("Nhà cung cấp"), DetailViewLayout("Thông tin thu chi")]
        [Association("NhaCungCap-NhatKyThuChi")]
        public RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap.NhaCungCap NhaCungCap
        {
            get { return nhaCungCap; }
            set { SetPropertyValue(nameof(NhaCungCap), ref nhaCungCap, value); }
        }

        /// <summary>
        /// Pairs with KhachHang.NhatKyThuChi, which the customer's detail view shows on a separate
        /// tab.
        /// </summary>
        RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap.KhachHang khachHang;
        [XafDisplayName("Khách hàng"), DetailViewLayout("Thông tin thu chi")]
        [Association("KhachHang-NhatKyThuChi")]
        public RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap.KhachHang KhachHang
        {
            get { return khachHang; }
            set { SetPropertyValue(nameof(KhachHang), ref khachHang, value); }
        }

        /// <summary>
        /// Pairs with HoatDongKinhDoanh.NhatKyThuChi; null leaves the entry outside every
        /// activity's collection.
        /// </summary>
        HoatDongKinhDoanh hoatDongKinhDoanh;
        [XafDisplayName("Hoạt động kinh doanh"), DetailViewLayout("Thông tin thu chi")]
        [Association("HoatDongKinhDoanh-NhatKyThuChi")]
        public HoatDongKinhDoanh HoatDongKinhDoanh
        {
            get
            {
                return hoatDongKinhDoanh;
            }
            set
            {
                SetPropertyValue(nameof(HoatDongKinhDoanh), ref hoatDongKinhDoanh, value);
            }
        }

        string ghiChu;
        [XafDisplayName("Ghi chú"), DetailViewLayout("Thông tin thu chi")]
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
