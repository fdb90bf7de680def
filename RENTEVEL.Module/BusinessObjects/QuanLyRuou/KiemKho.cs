/*
 * Defines the KiemKho period record, which holds a date range and a set of KiemKhoRuou detail
 * rows, plus two non-persistent parameter types used by its actions. The XNT action fills an empty
 * period with one detail per DanhMucRuou, and on later runs asks each detail to refresh itself.
 * The next-period action uses dates prefilled by ThongTinKyKiemKho and carries each detail's
 * TonCuoi into a new period as TonDau. The email action passes this period, with a .pdf file name,
 * to TaoReportVaGuiEmail.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using RENTEVEL.Module.BusinessObjects.ThietLap;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DNQUtilities;
using DNQUtilities.Common;
using DevExpress.ExpressApp.Security;
using System.Collections.Generic;

namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    /// <summary>
    /// A validation rule blocks deletion while any KiemKhoRuou detail exists, so the details must
    /// be removed first. The list view opens without a detail pane and without a new-item row.
    /// </summary>
    [DefaultClassOptions, NavigationItem("Kiểm kho"), ImageName("BO_Report"), RuleCriteria("KhongXoa-KiemKho-co-KiemKhoRuou", DefaultContexts.Delete, "[KiemKhoRuou].Count() == 0", SkipNullOrEmptyValues = false, CustomMessageTemplate = "Không thể xóa Nhật ký kiểm kho có Chi tiết kiểm kho"), DefaultListViewOptions(MasterDetailMode.ListViewOnly, false, NewItemRowPosition.None)]
    [DefaultProperty("MaKiemKho")]
    [DevExpress.ExpressApp.DC.XafDisplayName("Nhật ký kiểm kho")]
    public class KiemKho : MasterBaseObject
    {
        public KiemKho(Session session)
            : base(session)
        {

        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }


        /// <summary>
        /// Every save overwrites MaKiemKho with TuNgay and then DenNgay, each as yyMMdd, giving
        /// twelve digits. A typed code never survives, and two periods with the same start and end
        /// produce the same code, which is the property RuleUniqueValue applies to.
        /// </summary>
        protected override void OnSaving()
        {
            this.MaKiemKho = this.TuNgay.ToString("yyMMdd") + this.DenNgay.ToString("yyMMdd");
            base.OnSaving();
        }

        /// <summary>
        /// XAF asks for an EmailGuiReport as the parameter. The action only targets records with
        /// XacNhanGuiEmail set. There is a single recipient, and whatever TaoReportVaGuiEmail
        /// returns replaces GhiChu, erasing any note already there.
        /// </summary>
        [ActionAttribute(PredefinedCategory.View, Caption = "Gửi email", ImageName = "email", AutoCommit = true, TargetObjectsCriteria = "[XacNhanGuiEmail] == true", ToolTip = "Hành động này bị giới hạn quyền sử dụng.")]
        public void GuiEmail(EmailGuiReport _email)
        {
            string tenReport = "Báo cáo tồn kho";
            string fileName = "Báo cáo tồn kho từ ngày " + this.TuNgay.ToString("dd-MM-yyyy") + " đến ngày " + this.DenNgay.ToString("dd-MM-yyyy") + ".pdf";
            string TieuDe = _email.TieuDe;
            string[] To_Email = { _email.Email };
            string NoiDungEmail = _email.NoiDungEmail;
            List<KiemKho> ListReport = new List<KiemKho>();
            ListReport.Add(this);
            this.GhiChu = TaoReportVaGuiEmail(tenReport, ListReport, fileName, TieuDe, To_Email, NoiDungEmail);
        }

        /// <summary>
        /// Does nothing when this period has no details. Otherwise a new KiemKho takes its dates
        /// from the ThongTinKyKiemKho parameter, and each detail is copied with TenRuou kept and
        /// TonCuoi moved into TonDau.
        /// </summary>
        [ActionAttribute(PredefinedCategory.ObjectsCreation, Caption = "Tạo kỳ tiếp theo", ConfirmationMessage = "Xác nhận gửi tạo kỳ tiếp theo?", ImageName = "email", AutoCommit = true )]
        public void TaoKyKiemKhoMoi(ThongTinKyKiemKho _thongTin)
        {
            if (this.KiemKhoRuou.Count > 0)
            {
                KiemKho itemNhatKy = new KiemKho(this.Session);
                itemNhatKy.TuNgay = _thongTin.TuNgay;
                itemNhatKy.DenNgay = _thongTin.DenNgay;
                foreach (KiemKhoRuou itemKiemKhoChiTiet in this.KiemKhoRuou)
                {
                    // On KiemKhoRuou, MaKiemKho is the reference to the parent KiemKho, so this
                    // links the copy to the new period rather than setting a code string.
                    KiemKhoRuou item = new KiemKhoRuou(this.Session) { TenRuou = itemKiemKhoChiTiet.TenRuou, TonDau = itemKiemKhoChiTiet.TonCuoi, MaKiemKho = itemNhatKy };
                    item.Save();
                }
            }
        }

        /// <summary>
        /// The first run on an empty period creates one detail per DanhMucRuou with this period's
        /// dates but computes nothing. A second run takes the else branch and updates each detail.
        /// </summary>
        [ActionAttribute(Caption = "Cập nhật XNT", ConfirmationMessage = "Bạn chắc chắn?", ImageName = "volumecomplete", AutoCommit = true)]
        public void NhapDanhSachRuouActionMethod()
        {
            // Khi người dùng nhấn vào button này có nghĩa là sẽ thực hiện nhập hoac cap nhat danh sách ruou
            // Kiểm tra trược tiên trong table kiem kho danh sách rượu đã được nhập chưa
            if (this.KiemKhoRuou.Count == 0)
            {
                // lấy danh sách tất cả các loại rượu để nạp vào
                CriteriaOperator filterXPC = CriteriaOperator.Parse(null);
                // Parsing null yields no criteria, so the collection loads every DanhMucRuou.
                XPCollection<DanhMucRuou> listDanhMucRuou = new XPCollection<DanhMucRuou>(Session, filterXPC);
                if (listDanhMucRuou.Count > 0)
                {
                    // Nếu chưa nhập rượu vào Kiểm kho thì nhập danh sách rượu mới
                    foreach (DanhMucRuou item in listDanhMucRuou)
                    {
                        KiemKhoRuou Ruou = new KiemKhoRuou(this.Session);
                        Ruou.MaKiemKho = this; // Mã kiểm kho nhận từ navigate details
                        Ruou.TenRuou = item;
                        Ruou.TuNgay = this.TuNgay;
                        Ruou.DenNgay = this.DenNgay;
                    }
                }
            }
            else // Nếu không thì cập nhật tồn kho mới cho Kiemkho module
            {
                // Kiểm tra nếu đã có rượu thực hiện cập nhật số liệu kiểm kho 1 kỳ
                foreach (KiemKhoRuou item in this.KiemKhoRuou)
                {
                    // Each detail is updated before its dates are copied. If the update reads
                    // TuNgay or DenNgay, it sees the values the detail already held.
                    item.CapNhatTonKhoActionMethod();
                    item.TuNgay = this.TuNgay;
                    item.DenNgay = this.DenNgay;
                }
            }
        }

        [RuleUniqueValue]
        [Size(100), XafDisplayName("Mã kiểm kho")]
        [DetailViewLayout("Thông tin kiểm kho")]
        public string MaKiemKho
        {
            get
            {
                return maKiemKho;
            }
            set
            {
                SetPropertyValue<string>("MaKiemKho", ref maKiemKho, value);
            }
        }

        private string ghiChu;
        private string maKiemKho;
        private DateTime tuNgay;
        private DateTime denNgay;

        /// <summary>
        /// Stored in column DatTimeTuNgay. It feeds MaKiemKho and, through ThongTinKyKiemKho,
        /// nothing else, while DenNgay decides where the next period starts.
        /// </summary>
        [RuleRequiredField]
        [XafDisplayName("Từ ngày"), ModelDefault("EditMask", "dd/MM/yyyy"), ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [DetailViewLayout("Thông tin kiểm kho")]
        [Persistent("DatTimeTuNgay")]
        public DateTime TuNgay
        {
            get
            {
                return tuNgay;
            }
            set
            {
                SetPropertyValue("TuNgay", ref tuNgay, value);
            }
        }
        [RuleRequiredField]
        [XafDisplayName("Đến ngày"), ModelDefault("EditMask", "dd/MM/yyyy"), ModelDefault("DisplayFormat", "dd/MM/yyyy")]
        [DetailViewLayout("Thông tin kiểm kho")]
        [Persistent("DatTimeDenNgay")]
        public DateTime DenNgay
        {
            get
            {
                return denNgay;
            }
            set
            {
                SetPropertyValue("DenNgay", ref denNgay, value);
            }
        }
        [XafDisplayName("Ghi chú")]
        [DetailViewLayout("Thông tin kiểm kho")]
        public string GhiChu
        {
            get
            {
                return ghiChu;
            }
            set
            {
                SetPropertyValue<string>("GhiChu", ref ghiChu, value);
            }
        }
        /// <summary>
        /// Gates GuiEmail through that action's TargetObjectsCriteria. Unlike the other properties
        /// it is an auto-property, so setting it raises no property-change notification.
        /// </summary>
        [XafDisplayName("XN gửi email")]
        [DetailViewLayout("Thông tin kiểm kho")]
        public Boolean XacNhanGuiEmail { get; set; }


        /// <summary>
        /// Its emptiness decides which branch the XNT action takes and whether a next period is
        /// created, and the delete rule counts it.
        /// </summary>
        [Association("KiemKho-KiemKhoRuou")]
        [XafDisplayName("Chi tiết kiểm kho")]
        public XPCollection<KiemKhoRuou> KiemKhoRuou
        {
            get { return GetCollection<KiemKhoRuou>("KiemKhoRuou"); }
        }
    }

    [XafDisplayName("Thông tin kỳ kiểm kho")]
    [DomainComponent, DevExpress.Xpo.NonPersistent]
    public class ThongTinKyKiemKho
    {
        /// <summary>
        /// Proposes the period after the given one: it starts the day after that period's DenNgay
        /// and ends seven days after its own start. A period ending on day D yields D+1 to D+8.
        /// Both dates stay editable before the action runs.
        /// </summary>
        public ThongTinKyKiemKho(KiemKho _kiemKho)
        {
            this.TuNgay = _kiemKho.DenNgay.AddDays(1);
            this.DenNgay = this.TuNgay.AddDays(7);
        }
        [XafDisplayName("Từ ngày")]
        public DateTime TuNgay { get; set; }
        [XafDisplayName("Đến ngày")]
        public DateTime DenNgay { get; set; }
    }

    [XafDisplayName("Thông tin kỳ kiểm kho")]
    [DomainComponent, DevExpress.Xpo.NonPersistent]
    public class EmailGuiReport
    {
        public EmailGuiReport() { }

        [XafDisplayName("Email")]
        public string Email { get; set; }

        [XafDisplayName("Tiêu đề")]
        public string TieuDe { get; set; }

        [XafDisplayName("Nội dung"), Size(-1)]
        public string NoiDungEmail { get; set; }
    }
}
