/*
 * Holds one DanhMucRuou entry as an XPO persistent object and keeps its stock figures in step with
 * its related records. The XNT action recomputes four stored totals by summing the associated
 * collections, and the stock-on-hand properties are derived from those totals inside their
 * getters. The AWS action runs that recomputation first, then writes the resulting figures to a
 * DynamoDB table keyed by MaRuou. Any failure during the upload step goes to a Slack webhook
 * instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using RENTEVEL.Module.BusinessObjects.ThietLap;
using DNQUtilities.Helper;
using Amazon.DynamoDBv2.DocumentModel;
using DNQUtilities;
using DNQUtilities.Common;
using DevExpress.ExpressApp;

namespace RENTEVEL.Module.BusinessObjects.QuanLyRuou
{
    [DefaultClassOptions]
    [XafDisplayName("Danh mục rượu")]
    [DefaultProperty("TenRuou"), ImageName("BO_Report")]
    public class DanhMucRuou : MasterBaseObject
    {
        public DanhMucRuou(Session session)
            : base(session)
        {

        }

        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// ActionXuatNhapTonMethod runs first so the totals read below are fresh. Because that call
        /// sits outside the try, an exception from it reaches the caller instead of Slack.
        /// AutoCommit makes XAF commit the object space once the action returns, so the recomputed
        /// totals are saved too.
        /// </summary>
        [ActionAttribute(PredefinedCategory.Filters, Caption = "AWS", ConfirmationMessage = "Are you sure?", ImageName = "aws", AutoCommit = true)]
        public void CapNhatTonKhoLenDynamoDB()
        {
            ActionXuatNhapTonMethod();
            try
            {
                // A null or empty MaRuou skips the upload entirely, since MaRuou is the key
                // argument of every table call below; only the local totals have been refreshed.
                if (!String.IsNullOrEmpty(MaRuou))
                {
                    AmazonDynamoDB DyDBTableDanhMuc = new AmazonDynamoDB("HAN-DanhMucRuou");
                    // CheckExistBook is given both MaRuou and Oid, and its answer only chooses
                    // between update and create. Both branches send the same attributes: Oid, the
                    // fixed bar name, the name and the three stock figures.
                    if (DyDBTableDanhMuc.CheckExistBook(MaRuou, this.Oid.ToString()))
                    {

                        Document item = new Document();
                        item["Oid"] = this.Oid.ToString();
                        item["tenbar"] = "Evvoro";
                        item["tenruou"] = this.TenRuou;
                        // Reading TonKhoBan and TonThucTe here runs their getters, so the values
                        // sent are recomputed from the totals just refreshed.
                        item["tonkhoquan"] = this.TonKhoBan;
                        item["tonkhogui"] = this.TonKhoGui;
                        item["tonkho"] = this.TonThucTe;

                        DyDBTableDanhMuc.UpdateItemStringID(MaRuou, item);

                    }
                    else
                    {

                        Document item = new Document();
                        item["Oid"] = this.Oid.ToString();
                        item["tenbar"] = "Evvoro";
                        item["tenruou"] = this.TenRuou;
                        item["tonkhoquan"] = this.TonKhoBan;
                        item["tonkhogui"] = this.TonKhoGui;
                        item["tonkho"] = this.TonThucTe;
                        DyDBTableDanhMuc.CreateItemStringID(MaRuou, item);

                    }



                }
            }
            catch (Exception ex)
            {
                // Failures inside the try are reported, not rethrown: the exception message plus
                // the item name go to the debug webhook, and the action completes without an
                // error.
                string tieuDe = ":mega:Lỗi khi update thông tin lên DynamoDB từ module \"Danh mục rượu\"";
                string hook_url = SlackAPI.UrlWebhookChannelAppDebug();
                string tenRuou = "\n Tên rượu: " + this.TenRuou;
                GuiBaoCaoToiSlack(hook_url, ex.Message + tenRuou, tieuDe, null);
            }
        }


        /// <summary>
        /// Reconciles four stored totals with their related collections. A block is skipped only
        /// when its collection is empty and its total is already zero. An empty collection with a
        /// non-zero total sums to 0 and resets that total. A total is written only when it differs
        /// from the fresh sum. Example: import rows of 50 and 70 with TongNhapKho at 100 give 120,
        /// which replaces 100.
        /// </summary>
        [ActionAttribute(Caption = "XNT", ConfirmationMessage = "Are you sure?", ImageName = "Attention", AutoCommit = true)]
        public void ActionXuatNhapTonMethod()
        {
            if (this.NhapKhoRuou.Count > 0 || this.TongNhapKho != 0)
            {
                // The (int) cast truncates any fractional part of the sum toward zero before the
                // comparison, so 2.5 would be stored as 2.
                int SumSoluong = (int)this.NhapKhoRuou.Sum(a => a.SoLuong);
                if (this.TongNhapKho != SumSoluong)
                {
                    this.TongNhapKho = SumSoluong;
                }
            }

            if (this.QuanLyBanRuou.Count > 0 || this.TongDaBan != 0)
            {
                int SumSoluong = (int)this.QuanLyBanRuou.Sum(a => a.SoLuong);
                if (this.TongDaBan != SumSoluong)
                {
                    this.TongDaBan = SumSoluong;
                }
            }

            if (this.QuanLyRuouGui.Count > 0 || this.TonKhoGui != 0)
            {
                // This block sums SoChaiNguyenConLai, not a SoLuong field as the other three
                // blocks do.
                int SumSoluong = (int)this.QuanLyRuouGui.Sum(a => a.SoChaiNguyenConLai);
                if (this.TonKhoGui != SumSoluong)
                {
                    this.TonKhoGui = SumSoluong;
                }
            }

            if (this.NhatKyDieuChinh.Count > 0 || this.TongDieuChinh != 0)
            {
                // Adjustments are signed: rows with LoaiDieuChinh.Tang add their SoLuong, and
                // every other kind subtracts it. So +5 (Tang) and 2 of another kind give 3.
                int SumSoluong = this.NhatKyDieuChinh.Sum(a => a.LoaiDieuChinh == LoaiDieuChinh.Tang ? a.SoLuong : -a.SoLuong);
                if (this.TongDieuChinh != SumSoluong)
                {
                    this.TongDieuChinh = SumSoluong;
                }
            }
        }

        /// <summary>
        /// These are the backing fields for the properties below. The getters of TonKhoBan and
        /// TonThucTe overwrite tonKhoBan and tonThucTe on every read.
        /// </summary>
        private double hanGui;
        private string ghiChu;
        private double tonThucTe;
        private double tongDaBan;
        private double tongTonKho;
        private double tonKhoBan;
        private double tonKhoGui;
        private double tongNhapKho;
        private LoaiRuou loaiRuou;
        private string tenRuou;
        private string maRuou;
        private double tongDieuChinh;

        /// <summary>
        /// Signed total of NhatKyDieuChinh. It is read-only in the UI and written only by
        /// ActionXuatNhapTonMethod.
        /// </summary>
        [ModelDefault("AllowEdit", "False"), ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Tổng điều chỉnh")]
        public double TongDieuChinh
        {
            get
            {
                return tongDieuChinh;
            }
            set
            {
                SetPropertyValue<double>("TongDieuChinh", ref tongDieuChinh, value);
            }
        }


        /// <summary>
        /// Used as the DynamoDB item key by CapNhatTonKhoLenDynamoDB.
        /// </summary>
        [Size(100), XafDisplayName("Mã rượu")]
        [DetailViewLayout("Thông tin rượu")]
        public string MaRuou
        {
            get
            {
                return maRuou;
            }
            set
            {
                SetPropertyValue<string>("MaRuou", ref maRuou, value);
            }
        }
        

        /// <summary>
        /// Besides its display role, this string is what QuanLyLayRuou matches against. Renaming an
        /// entry therefore changes which return records it lists.
        /// </summary>
        [Size(100), XafDisplayName("Tên rượu")]
        [DetailViewLayout("Thông tin rượu")]
        public string TenRuou
        {
            get
            {
                return tenRuou;
            }
            set
            {
                SetPropertyValue<string>("TenRuou", ref tenRuou, value);
            }
        }

        [XafDisplayName("Loại rượu")]
        [DetailViewLayout("Thông tin rượu")]
        public LoaiRuou LoaiRuou
        {
            get
            {
                return loaiRuou;
            }
            set
            {
                SetPropertyValue<LoaiRuou>("LoaiRuou", ref loaiRuou, value);
            }
        }


        /// <summary>
        /// A count of days, as its edit mask and display format show.
        /// </summary>
        [ModelDefault("EditMask", "#,##0 ngày"), ModelDefault("DisplayFormat", "#,##0 ngày")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Hạn gửi")]
        public double HanGui
        {
            get
            {
                return hanGui;
            }
            set
            {
                SetPropertyValue<double>("HanGui", ref hanGui, value);
            }
        }

        /// <summary>
        /// Kept equal to the summed SoLuong of NhapKhoRuou by ActionXuatNhapTonMethod. AllowEdit
        /// False keeps users from typing it.
        /// </summary>
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai"), ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Tổng nhập")]
        public double TongNhapKho
        {
            get
            {
                return tongNhapKho;
            }
            set
            {
                SetPropertyValue<double>("TongNhapKho", ref tongNhapKho, value);
            }
        }

        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai"), ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Tổng đã bán")]
        public double TongDaBan
        {
            get
            {
                return tongDaBan;
            }
            set
            {
                SetPropertyValue<double>("TongDaBan", ref tongDaBan, value);
            }
        }

        /// <summary>
        /// Derived rather than stored independently: every get writes TongNhapKho minus TongDaBan
        /// straight into the field, bypassing SetPropertyValue, so a value given to the setter is
        /// replaced at the next read. Example: 120 imported and 45 sold read as 75.
        /// Browsable(false) hides it from views.
        /// </summary>
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai"), ModelDefault("AllowEdit", "False")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Tồn kho bán"), Browsable(false)]
        public double TonKhoBan
        {
            get
            {
                tonKhoBan = TongNhapKho - TongDaBan;
                return tonKhoBan;
            }
            set
            {
                SetPropertyValue<double>("TonKhoBan", ref tonKhoBan, value);
            }
        }

        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Tồn khách gửi")]
        public double TonKhoGui
        {
            get
            {
                return tonKhoGui;
            }
            set
            {
                SetPropertyValue<double>("TonKhoGui", ref tonKhoGui, value);
            }
        }

        /// <summary>
        /// Also derived on each read, as TongDieuChinh + TonKhoBan + TonKhoGui; with 3, 75 and 10
        /// it reads 88. It rests on the stored totals, so it is only current after
        /// ActionXuatNhapTonMethod has run.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("EditMask", "#,##0 chai"), ModelDefault("DisplayFormat", "#,##0 chai")]
        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Tồn thực tế")]
        public double TonThucTe
        {
            get
            {
                tonThucTe = TongDieuChinh + TonKhoBan + TonKhoGui;
                return tonThucTe;
            }
            set
            {
                SetPropertyValue<double>("TonThucTe", ref tonThucTe, value);
            }
        }


        [DetailViewLayout("Thông tin rượu")]
        [XafDisplayName("Ghi chú"), Size(100)]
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
        /// XPO pairs the two ends of an association by this name string, so it must match the one
        /// declared on the QuanLyRuouGui side.
        /// </summary>
        [DetailViewLayout(LayoutGroupType.TabbedGroup)]
        [XafDisplayName("Thông tin gửi rượu")]
        [Association("DanhMucRuou-QuanLyRuouGui")]
        public XPCollection<QuanLyRuouGui> QuanLyRuouGui
        {
            get
            {
                return GetCollection<QuanLyRuouGui>("QuanLyRuouGui");
            }
        }

        /// <summary>
        /// Not an association: each read builds a new XPCollection filtered on the path
        /// ChiTietGuiRuou.TenRuou.TenRuou equal to this entry's TenRuou. Matching is by name
        /// string, so any other entry with the same TenRuou lists the same rows.
        /// </summary>
        [DetailViewLayout(LayoutGroupType.TabbedGroup)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Thông tin trả rượu")]
        public XPCollection<QuanLyLayRuou> QuanLyLayRuou
        {
            get
            {
                OperandValue[] operands;
                // Parse returns one OperandValue per ? placeholder. The single one is filled after
                // parsing, so the filter carries the current TenRuou.
                CriteriaOperator filter = CriteriaOperator.Parse("[ChiTietGuiRuou.TenRuou.TenRuou] == ?", out operands);

                operands[0].Value = TenRuou;

                return new XPCollection<QuanLyLayRuou>(Session, filter);
            }

        }

        /// <summary>
        /// Source for TongNhapKho in ActionXuatNhapTonMethod. Likewise, QuanLyBanRuou feeds
        /// TongDaBan and NhatKyDieuChinh feeds TongDieuChinh.
        /// </summary>
        [Association("DanhMucRuou-NhapKhoRuou")]
        [XafDisplayName("Danh sách nhập kho")]
        public XPCollection<NhapKhoRuou> NhapKhoRuou
        {
            get { return GetCollection<NhapKhoRuou>("NhapKhoRuou"); }
        }


        [Association("DanhMucRuou-QuanLyBanRuou")]
        [XafDisplayName("Danh sách bán")]
        public XPCollection<QuanLyBanRuou> QuanLyBanRuou
        {
            get { return GetCollection<QuanLyBanRuou>("QuanLyBanRuou"); }
        }

        [Association("DanhMucRuou-NhatKyDieuChinh")]
        [XafDisplayName("Nhật ký điều chỉnh")]
        public XPCollection<NhatKyDieuChinh> NhatKyDieuChinh
        {
            get { return GetCollection<NhatKyDieuChinh>("NhatKyDieuChinh"); }
        }
    }
}
