/*
 * Bank-account record holding an opening balance and running totals of receipts and payments taken
 * from the cash-book entries linked to it. TongThu and TongChi are read-only in the UI and change
 * only when the "Cập nhật số tồn" action runs ActionMethod, which sums the linked NhatKyThuChi
 * entries by PhanLoai and commits. Ton is recomputed as SoDuDau + TongThu - TongChi on every read.
 * Because of this, Ton reflects the totals as of the last action run, not entries added or changed
 * since.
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
    [DefaultClassOptions]
    [NavigationItem(true, GroupName = "Quản lý Tài chính")]
    [ImageName("BO_Report")]
    [DefaultProperty("SoTaiKhoan")]
    [XafDisplayName("Danh sách tài khoản")]
    public class DanhSachTaiKhoan : MasterBaseObject // Inherit from a different class to add a DefaultClassOptionsAttribute.
    {
        public DanhSachTaiKhoan(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            // Place your initialization code here (https://docs.devexpress.com/eXpressAppFramework/CustomDocument112834).
        }

        /// <summary>
        /// RuleUniqueValue rejects, on save, a second account with the same number. DefaultProperty
        /// makes this number the caption in NhatKyThuChi's account picker.
        /// </summary>
        string soTaiKhoan;
        [XafDisplayName("Số tài khoản"), DetailViewLayout("Thông tin tài khoản"), RuleUniqueValue]
        public string SoTaiKhoan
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

        string chuTaiKhoan;
        [XafDisplayName("Chủ tài khoản"), DetailViewLayout("Thông tin tài khoản")]
        public string ChuTaiKhoan
        {
            get
            {
                return chuTaiKhoan;
            }
            set
            {
                SetPropertyValue(nameof(ChuTaiKhoan), ref chuTaiKhoan, value);
            }
        }

        string tenNganHang;
        [XafDisplayName("Tên ngân hàng"), DetailViewLayout("Thông tin tài khoản")]
        [VisibleInListView(true)]
        public string TenNganHang
        {
            get
            {
                return tenNganHang;
            }
            set
            {
                SetPropertyValue(nameof(TenNganHang), ref tenNganHang, value);
            }
        }

        string chiNhanh;
        [XafDisplayName("Chi nhánh"), DetailViewLayout("Thông tin tài khoản")]
        public string ChiNhanh
        {
            get
            {
                return chiNhanh;
            }
            set
            {
                SetPropertyValue(nameof(ChiNhanh), ref chiNhanh, value);
            }
        }

        /// <summary>
        /// Opening balance; it stays editable and is the starting point of Ton.
        /// </summary>
        decimal soDuDau;
        [XafDisplayName("Số dư đầu"), DetailViewLayout("Thông tin tài khoản")]
        public decimal SoDuDau
        {
            get
            {
                return soDuDau;
            }
            set
            {
                SetPropertyValue(nameof(SoDuDau), ref soDuDau, value);
            }
        }

        decimal tongThu;
        /// <summary>
        /// AllowEdit False only locks the editor; code can still assign this value, and
        /// ActionMethod is what does.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Tổng thu"), DetailViewLayout("Thông tin tài khoản")]
        public decimal TongThu
        {
            get
            {
                return tongThu;
            }
            set
            {
                SetPropertyValue(nameof(TongThu), ref tongThu, value);
            }
        }

        decimal tongChi;
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Tổng chi"), DetailViewLayout("Thông tin tài khoản")]
        public decimal TongChi
        {
            get
            {
                return tongChi;
            }
            set
            {
                SetPropertyValue(nameof(TongChi), ref tongChi, value);
            }
        }

        decimal ton;
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Tồn"), DetailViewLayout("Thông tin tài khoản")]
        public decimal Ton
        {
            get
            {
                // Overwrites the field on every read, so a value passed to the setter is lost on
                // the next get. For example, SoDuDau 1000, TongThu 500 and TongChi 200 give Ton
                // 1300. The field is written directly, not through SetPropertyValue, so a read
                // raises no change notification.
                ton = SoDuDau + TongThu - TongChi;
                return ton;
            }
            set
            {
                SetPropertyValue(nameof(Ton), ref ton, value);
            }
        }

        string ghiChu;
        [XafDisplayName("Ghi chú"), DetailViewLayout("Thông tin tài khoản")]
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
        /// Read-only here; entries are linked by setting SoTaiKhoan on NhatKyThuChi, which XPO
        /// mirrors into this collection through the "DanhSachTaiKhoan-NhatKyThuChi" association.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), XafDisplayName("Số quỹ"), DetailViewLayout(LayoutGroupType.SeparateTabbedGroup)]
        [Association("DanhSachTaiKhoan-NhatKyThuChi")]
        public XPCollection<NhatKyThuChi> NhatKyThuChi
        {
            get { return GetCollection<NhatKyThuChi>(nameof(NhatKyThuChi)); }
        }

        /// <summary>
        /// XAF shows this method as an action on the account and asks for confirmation first.
        /// Because of AutoCommit, XAF commits the object space after the method returns, so the new
        /// totals are saved without a separate Save.
        /// </summary>
        [Action(Caption = "Cập nhật số tồn", ConfirmationMessage = "Are you sure?", ImageName = "Attention", AutoCommit = true)]
        public void ActionMethod()
        {
            {
                // Sums SoTien over entries whose PhanLoai is PhanLoaiThuChi.Thu; an empty set sums
                // to 0. For example, receipts of 300 and 200 plus a payment of 100 give TongThu
                // 500 and TongChi 100, so Ton becomes SoDuDau + 400.
                decimal thu = NhatKyThuChi.Where(a => a.PhanLoai == PhanLoaiThuChi.Thu).Sum(b => b.SoTien);
                if (TongThu != thu)
                {
                    this.TongThu = thu;
                }
            }

            {
                // Same pattern for PhanLoaiThuChi.Chi. Entries with any other PhanLoai value count
                // toward neither total, and the two blocks are independent, so their order does
                // not matter.
                decimal chi = NhatKyThuChi.Where(a => a.PhanLoai == PhanLoaiThuChi.Chi).Sum(b => b.SoTien);
                if (TongChi != chi)
                {
                    this.TongChi = chi;
                }
            }
        }
    }
}
