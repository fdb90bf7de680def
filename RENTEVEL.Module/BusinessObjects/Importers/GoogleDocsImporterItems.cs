/*
 * One imported row, held twice: as the raw text cells read from the source and as typed values
 * derived from them, plus a link to the NhatKyThuChi entry built from the typed values.
 * ActionConvertMethod is the entry point. It parses the date and amount, looks up DanhSachTaiKhoan
 * and DanhSachQuan records by their text, and maps the type code onto PhanLoaiThuChi. It then
 * calls ActionCreateSoQuyMethod, which creates the entry on the first run and on later runs copies
 * across only the values that changed.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;
using RENTEVEL.Module.BusinessObjects.QuanLyNhaCungCap;
using RENTEVEL.Module.BusinessObjects.QuanLyTaiChinh;
using System;
using System.Globalization;

namespace RENTEVEL.Module.BusinessObjects.Importers
{
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [NavigationItem("Items")]
    public class GoogleDocsImporterItems : BaseObject
    {
        public GoogleDocsImporterItems(Session session)
            : base(session)
        {
        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Copies the item's eight typed fields into the linked journal entry. With no entry yet, a
        /// new NhatKyThuChi is made in the item's session and linked; otherwise each field is
        /// compared and only differing ones are written. Its output is only as current as the typed
        /// fields, so ActionConvertMethod calls it after refreshing them.
        /// </summary>
        public void ActionCreateSoQuyMethod()
        {
            if (NhatKyThuChi == null)
            {
                NhatKyThuChi nhatKyThuChi = new NhatKyThuChi(Session);
                nhatKyThuChi.TenQuan = DanhSachQuan;
                nhatKyThuChi.ThoiGianThucHien = ThoiGianThucHienDateTime;
                nhatKyThuChi.SoTaiKhoan = SoTaiKhoanObj;
                nhatKyThuChi.NoiDung = NoiDung;
                nhatKyThuChi.SoTien = SoTienDecimal;
                // NhaCungCap and HoatDongKinhDoanh are copied as they stand; nothing in this class
                // derives them from NhaCungCapStr or HoatDongKinhDoanhStr.
                nhatKyThuChi.NhaCungCap = NhaCungCap;
                nhatKyThuChi.PhanLoai = PhanLoaiThuChi;
                nhatKyThuChi.HoatDongKinhDoanh = HoatDongKinhDoanh;
                NhatKyThuChi = nhatKyThuChi;
            }
            else
            {
                // Every field is compared, including values that are null or zero on the item, so
                // after this branch the entry matches the item in all eight copied fields.
                if (NhatKyThuChi.TenQuan != DanhSachQuan)
                {
                    NhatKyThuChi.TenQuan = DanhSachQuan;
                }
                if (NhatKyThuChi.ThoiGianThucHien != ThoiGianThucHienDateTime)
                {
                    NhatKyThuChi.ThoiGianThucHien = ThoiGianThucHienDateTime;
                }
                if (NhatKyThuChi.SoTaiKhoan != SoTaiKhoanObj)
                {
                    NhatKyThuChi.SoTaiKhoan = SoTaiKhoanObj;
                }
                if (NhatKyThuChi.NoiDung != NoiDung)
                {
                    NhatKyThuChi.NoiDung = NoiDung;
                }
                if (NhatKyThuChi.SoTien != SoTienDecimal)
                {
                    NhatKyThuChi.SoTien = SoTienDecimal;
                }
                if (NhatKyThuChi.NhaCungCap != NhaCungCap)
                {
                    NhatKyThuChi.NhaCungCap = NhaCungCap;
                }
                if (NhatKyThuChi.PhanLoai != PhanLoaiThuChi)
                {
                    NhatKyThuChi.PhanLoai = PhanLoaiThuChi;
                }
                if (NhatKyThuChi.HoatDongKinhDoanh != HoatDongKinhDoanh)
                {
                    NhatKyThuChi.HoatDongKinhDoanh = HoatDongKinhDoanh;
                }




            }




        }



        /// <summary>
        /// Turns the text columns into typed values, then pushes them to the journal entry. A
        /// failed parse or lookup leaves its typed field as it was, except for the account link,
        /// which is cleared.
        /// </summary>
        public void ActionConvertMethod()
        {
            if (!string.IsNullOrEmpty(ThoiGianThucHien))
            {
                // The vi-VN culture reads the day before the month. If parsing fails, date stays
                // DateTime.MinValue and the check below keeps the previous value; null or empty
                // text skips parsing altogether.
                DateTime.TryParse(ThoiGianThucHien, new CultureInfo("vi-VN"), DateTimeStyles.None, out DateTime date);
                if (date > DateTime.MinValue)
                {
                    if (ThoiGianThucHienDateTime != date)
                    {
                        ThoiGianThucHienDateTime = date;
                    }

                }
            }
            decimal soTienDecimalInString;
            // Parsed with the current culture, so text like 1500000 gives 1500000. Text that is
            // not a number, such as an empty cell, leaves SoTienDecimal unchanged rather than
            // setting it to zero.
            if (Decimal.TryParse(SoTien, out soTienDecimalInString))
            {
                SoTienDecimal = soTienDecimalInString;
            }
            // A null SoTaiKhoan is searched as an empty string. The result is assigned even when
            // nothing matches, so an account number not found in DanhSachTaiKhoan unlinks a
            // previously found account.
            DanhSachTaiKhoan taiKhoan = Session.FindObject<DanhSachTaiKhoan>(CriteriaOperator.Parse("[SoTaiKhoan]=?", SoTaiKhoan ?? string.Empty));
            if (SoTaiKhoanObj != taiKhoan)
            {
                SoTaiKhoanObj = taiKhoan;
            }
            // Unlike the account, a TenQuan with no matching DanhSachQuan keeps whatever record
            // was linked before.
            DanhSachQuan quan = Session.FindObject<DanhSachQuan>(CriteriaOperator.Parse("[TenQuan]=?", TenQuan ?? string.Empty));
            if (quan != null && DanhSachQuan != quan)
            {
                DanhSachQuan = quan;
            }

            // Codes 0, 1 and 2 map to None, Thu and Chi, matching the enum's numeric values; any
            // other text, such as a blank cell, leaves PhanLoaiThuChi as it was.
            if (PhanLoai == "0" && PhanLoaiThuChi != Module.PhanLoaiThuChi.None)
            {
                PhanLoaiThuChi = Module.PhanLoaiThuChi.None;
            }
            if (PhanLoai == "1" && PhanLoaiThuChi != Module.PhanLoaiThuChi.Thu)
            {
                PhanLoaiThuChi = Module.PhanLoaiThuChi.Thu;
            }
            if (PhanLoai == "2" && PhanLoaiThuChi != Module.PhanLoaiThuChi.Chi)
            {
                PhanLoaiThuChi = Module.PhanLoaiThuChi.Chi;
            }
            // Called last so that the entry receives the values converted just above.
            ActionCreateSoQuyMethod();
        }




        /// <summary>
        /// Journal entry built from this row. It is null until the first conversion creates one,
        /// and that entry is reused on every later conversion.
        /// </summary>
        private NhatKyThuChi nhatKyThuChi;
        [XafDisplayName("Sổ quỹ")]
        public NhatKyThuChi NhatKyThuChi
        {
            get { return nhatKyThuChi; }
            set { SetPropertyValue("NhatKyThuChi", ref nhatKyThuChi, value); }
        }


        /// <summary>
        /// Owning importer, set when the item is added to the importer's collection; it is
        /// read-only in the UI.
        /// </summary>
        private GoogleDocsImporter googleDocsImporter;
        [ModelDefault("AllowEdit", "False")]
        [Association("GoogleDocsImporter-GoogleDocsImporterItems")]
        [Size(100)]
        public GoogleDocsImporter GoogleDocsImporter
        {
            get { return googleDocsImporter; }
            set { SetPropertyValue("GoogleDocsImporter", ref googleDocsImporter, value); }
        }
        /// <summary>
        /// Number from the first cell, used by the importer as the key that matches rows to items;
        /// the 0000 mask pads the display, so 7 shows as 0007.
        /// </summary>
        private int soThuTu;
        [ModelDefault("EditMask", "0000")]
        [ModelDefault("DisplayFormat", "0000")]
        [XafDisplayName("Số thứ tự")]
        public int SoThuTu
        {
            get { return soThuTu; }
            set { SetPropertyValue("SoThuTu", ref soThuTu, value); }
        }











        #region "Bảng gốc"
        /// <summary>
        /// Text and typed values come in pairs: each string keeps the cell as imported, and its
        /// partner holds what ActionConvertMethod derived from it.
        /// </summary>
        private string tenQuan;
        [Size(100)]
        [XafDisplayName("Tên quán string")]
        public string TenQuan
        {
            get { return tenQuan; }
            set { SetPropertyValue("TenQuan", ref tenQuan, value); }
        }
        private DanhSachQuan danhSachQuan;
        [XafDisplayName("Tên quán")]
        public DanhSachQuan DanhSachQuan
        {
            get { return danhSachQuan; }
            set { SetPropertyValue("DanhSachQuan", ref danhSachQuan, value); }
        }
        private string soTaiKhoanStr;
        [Size(100)]
        [XafDisplayName("Số tài khoản String")]
        public string SoTaiKhoan
        {
            get { return soTaiKhoanStr; }
            set { SetPropertyValue("SoTaiKhoan", ref soTaiKhoanStr, value); }
        }
        private DanhSachTaiKhoan soTaiKhoanObj;
        [XafDisplayName("Số tài khoản")]
        public DanhSachTaiKhoan SoTaiKhoanObj
        {
            get { return soTaiKhoanObj; }
            set { SetPropertyValue("SoTaiKhoanObj", ref soTaiKhoanObj, value); }
        }

        private string thoiGianThucHien;
        [Size(100)]
        [XafDisplayName("Thời gian thực hiện String")]
        public string ThoiGianThucHien
        {
            get { return thoiGianThucHien; }
            set { SetPropertyValue("ThoiGianThucHien", ref thoiGianThucHien, value); }
        }
        private DateTime thoiGianThucHienDateTime;
        [Size(100)]
        [XafDisplayName("Thời gian thực hiện")]
        public DateTime ThoiGianThucHienDateTime
        {
            get { return thoiGianThucHienDateTime; }
            set { SetPropertyValue("ThoiGianThucHienDateTime", ref thoiGianThucHienDateTime, value); }
        }
        private string noiDung;
        [Size(100)]
        [XafDisplayName("Nội dung")]
        public string NoiDung
        {
            get { return noiDung; }
            set { SetPropertyValue("NoiDung", ref noiDung, value); }
        }

        private string soTien;
        [Size(100)]
        [XafDisplayName("Số tiền String")]
        public string SoTien
        {
            get { return soTien; }
            set { SetPropertyValue("SoTien", ref soTien, value); }
        }
        private decimal soTienDecimal;
        [XafDisplayName("Số tiền")]
        public decimal SoTienDecimal
        {
            get { return soTienDecimal; }
            set { SetPropertyValue("SoTienDecimal", ref soTienDecimal, value); }
        }

        private string phanLoai;
        [Size(100)]
        [XafDisplayName("Phân loại String")]
        public string PhanLoai
        {
            get { return phanLoai; }
            set { SetPropertyValue("PhanLoai", ref phanLoai, value); }
        }


        /// <summary>
        /// Starts at None so that an item whose code matches none of 0, 1 or 2 still has a defined
        /// type.
        /// </summary>
        private PhanLoaiThuChi phanLoaiThuChi = PhanLoaiThuChi.None;
        [XafDisplayName("Phân loại")]
        public PhanLoaiThuChi PhanLoaiThuChi
        {
            get { return phanLoaiThuChi; }
            set { SetPropertyValue("PhanLoaiThuChi", ref phanLoaiThuChi, value); }
        }



        #endregion





        /// <summary>
        /// NhaCungCapStr and HoatDongKinhDoanhStr are filled by the importer, but nothing in this
        /// class converts them into their typed partners below.
        /// </summary>
        private string nhaCungCapStr;
        [Size(100)]
        [XafDisplayName("Nhà cung cấp String")]
        public string NhaCungCapStr
        {
            get { return nhaCungCapStr; }
            set { SetPropertyValue("NhaCungCapStr", ref nhaCungCapStr, value); }
        }
        private NhaCungCap nhaCungCap;
        [XafDisplayName("Nhà cung cấp")]
        public NhaCungCap NhaCungCap
        {
            get { return nhaCungCap; }
            set { SetPropertyValue("NhaCungCap", ref nhaCungCap, value); }
        }

        private string hoatDongKinhDoanhStr;
        [Size(100)]
        [XafDisplayName("Hoạt động kinh doanh String")]
        public string HoatDongKinhDoanhStr
        {
            get { return hoatDongKinhDoanhStr; }
            set { SetPropertyValue("HoatDongKinhDoanhStr", ref hoatDongKinhDoanhStr, value); }
        }
        private HoatDongKinhDoanh hoatDongKinhDoanh;
        [XafDisplayName("Hoạt động kinh doanh")]
        [Size(100)]
        public HoatDongKinhDoanh HoatDongKinhDoanh
        {
            get { return hoatDongKinhDoanh; }
            set { SetPropertyValue("HoatDongKinhDoanh", ref hoatDongKinhDoanh, value); }
        }




    }
}
