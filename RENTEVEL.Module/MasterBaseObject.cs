/*
 * A shared XPO base class gives each descendant an owner, a creator name, a UTC creation time, a
 * delete-protection flag and a lazily loaded audit trail. On construction the current security
 * user becomes the owner. The delete rule then checks that owner and the Protection flag against
 * the current user and two roles. The owner-change, restore and protection actions are limited to
 * the 'Ultimate' role and commit at once. Helpers turn a stored report into a mailed PDF, or post
 * a report to a Slack webhook on a background thread that shares the newThread field with its
 * worker.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ReportsV2;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.XtraReports.UI;
using DNQUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;

namespace RENTEVEL.Module
{
    // Deletion passes when the record is unprotected and owned by the current user, or when the
    // user holds either listed role whatever the owner or flag. A null ObjectOwner still reaches
    // the rule and leaves only the role branch. With [NonPersistent] on the class, XPO makes no
    // table for it and stores its persistent members in each descendant's table.
    [RuleCriteria("DontDeleteObject", DefaultContexts.Delete, "([Protection] == False AND [ObjectOwner.Oid] == CurrentUserId()) OR IsCurrentUserInRole('Ultimate') OR IsCurrentUserInRole('Quản lý dữ liệu')", SkipNullOrEmptyValues = false, CustomMessageTemplate = "Không được quyền xoá đối tượng này! Bạn không phải là chủ sở hữu hoặc dữ liệu này đã được bảo vệ.")]
    [Appearance("ActionVisibilityShow", AppearanceItemType = "Action", TargetItems = "MasterBaseObject.ActionMethodForbiddenToDelete", Criteria = "[Protection] == True", Context = "Any", Visibility = ViewItemVisibility.Hide)]
    [Appearance("ActionVisibilityHide", AppearanceItemType = "Action", TargetItems = "MasterBaseObject.ActionMethodUnForbiddenToDelete", Criteria = "[Protection] == False", Context = "Any", Visibility = ViewItemVisibility.Hide)]
    [Appearance("ActionVisibilityAlwayHideHide", AppearanceItemType = "Action", TargetItems = "MasterBaseObject.ActionMethodUnForbiddenToDelete", Criteria = "!IsCurrentUserInRole('Ultimate')", Context = "Any", Visibility = ViewItemVisibility.Hide)]
    [Appearance("ActionVisibilityAlwayHideShow", AppearanceItemType = "Action", TargetItems = "MasterBaseObject.ActionMethodForbiddenToDelete", Criteria = "!IsCurrentUserInRole('Ultimate')", Context = "Any", Visibility = ViewItemVisibility.Hide)]
    [Appearance("ActionThayDoiNguoiTaoHide", AppearanceItemType = "Action", TargetItems = "MasterBaseObject.ThayDoiNguoiTao.ObjectOwnerChange", Criteria = "!IsCurrentUserInRole('Ultimate')", Context = "Any", Visibility = ViewItemVisibility.Hide)]
    [Appearance("ActionPhucHoiDoiTuongHide", AppearanceItemType = "Action", TargetItems = "MasterBaseObject.PhucHoiDoiTuong", Criteria = "!IsCurrentUserInRole('Ultimate')", Context = "Any", Visibility = ViewItemVisibility.Hide)]
    [NonPersistent]
    public class MasterBaseObject : BaseObject
    {
        public MasterBaseObject(Session session) : base(session) { }
        // The current user id is cast to Guid and loaded into this object's session, and the
        // backing field is set directly. If any step throws, for example with no signed-in user,
        // the later assignments in the try are skipped and CreatedBy and CreatedAt keep their
        // defaults.
        public override void AfterConstruction()
        {
            try
            {
                _ObjectOwner = Session.GetObjectByKey<PermissionPolicyUser>((Guid)SecuritySystem.CurrentUserId);
                // CreatedBy is filled only when the object already belongs to an XPO object space,
                // so objects built on a bare session keep it null.
                if (XPObjectSpace.FindObjectSpaceByObject(this) != null)
                {
                    CreatedBy = SecuritySystem.CurrentUserName;
                }
                CreatedAt = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
            }

            // The base call runs last; under the module's AfterConstruction Oid mode it is where
            // the Oid gets assigned.
            base.AfterConstruction();
        }

        private DateTime thoiGianTao;
        private long objectID;

        private PermissionPolicyUser _ObjectOwner;

        private bool protection;

        #region Action thay đổi chủ sở hữu

        // The chosen user is looked up again by UserName in this object's session so the assigned
        // owner belongs to the same session. No match leaves the owner unchanged, and an empty
        // selection throws on the null ObjectOwner.
        [Action(PredefinedCategory.Tools,
               ImageName = "projcetgroup",
               AutoCommit = true,
               Caption = "Thay đổi chủ sở hữu",
               TargetObjectsCriteria = "IsCurrentUserInRole('Ultimate')")]
        public void ThayDoiNguoiTao(ObjectOwnerChange objectOwnerChange)
        {
            PermissionPolicyUser ppu = this.Session.FindObject<PermissionPolicyUser>(CriteriaOperator.Parse("UserName=?", objectOwnerChange.ObjectOwner.UserName));
            if (ppu != null)
            {
                ObjectOwner = ppu;
            }
        }

        #endregion Action thay đổi chủ sở hữu

        #region Action phục hồi đối tượng

        // XPO sets GCRecord on deferred deletion, so clearing it makes a soft-deleted record
        // active again; AutoCommit saves the change.
        [Action(PredefinedCategory.RecordEdit,
                ImageName = "projcetgroup",
                AutoCommit = true,
                Caption = "Phục hồi",
                TargetObjectsCriteria = "IsCurrentUserInRole('Ultimate')")]
        public void PhucHoiDoiTuong()
        {
            SetMemberValue("GCRecord", null);
        }

        #endregion Action phục hồi đối tượng

        #region Protection Action

        // Once Protection is set, the owner branch of the delete rule fails and only the two
        // listed roles can delete the record. ActionMethodUnForbiddenToDelete reverses this.
        [Action(PredefinedCategory.Tools,
            ImageName = "Action_Grant",
            AutoCommit = true,
            Caption = "Bảo mật",
            ConfirmationMessage = "Bảo mật đối tượng này?",
            TargetObjectsCriteria = "IsCurrentUserInRole('Ultimate')",
            ToolTip = "Hành động này bị giới hạn quyền sử dụng.")]
        public void ActionMethodForbiddenToDelete()
        {
            if (!Protection)
            {
                Protection = true;
            }
        }

        [Action(PredefinedCategory.Tools,
            ImageName = "Action_Deny",
            AutoCommit = true,
            Caption = "Huỷ bảo mật",
            ConfirmationMessage = "Huỷ bảo mật đối tượng này?",
            TargetObjectsCriteria = "IsCurrentUserInRole('Ultimate')",
            ToolTip = "Hành động này bị giới hạn quyền sử dụng.")]
        public void ActionMethodUnForbiddenToDelete()
        {
            if (Protection)
            {
                Protection = false;
            }
        }

        #endregion Protection Action

        [Browsable(false)]
        public long ObjectID
        {
            get => objectID;
            set => SetPropertyValue("ObjectID", ref objectID, value);
        }

        private string prefix;

        [Browsable(false)]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        [XafDisplayName("Tiền tố"), Size(100)]
        public string Prefix
        {
            get => prefix;
            set => SetPropertyValue("Prefix", ref prefix, value);
        }

        // Views can't edit the owner, so in the UI it changes only through AfterConstruction or
        // ThayDoiNguoiTao.
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Chủ sở hữu")]
        public PermissionPolicyUser ObjectOwner
        {
            get => _ObjectOwner;
            set => SetPropertyValue("ObjectOwner", ref _ObjectOwner, value);
        }

        // Stored in the CreateBy column, which is named differently from the property; a rename
        // must keep that Persistent name to reach existing rows.
        [XafDisplayName("Người tạo"), Size(100), Persistent("CreateBy"), VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        public string CreatedBy
        {
            get => createBy;
            set => SetPropertyValue("CreatedBy", ref createBy, value);
        }

        private DateTime createAt;

        // Stored in the CreateAt column and written in UTC; views show it through ThoiGianTao
        // instead.
        [Browsable(false)]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Thời gian tạo UTC")]
        [ModelDefault("EditMask", "dd/MM/yyyy HH:mm:ss")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy HH:mm:ss")]
        [Persistent("CreateAt")]
        public DateTime CreatedAt
        {
            get => createAt;
            set => SetPropertyValue("CreatedAt", ref createAt, value);
        }

        private string createBy;

        // The value is recomputed from CreatedAt on every read and written into the backing field,
        // so a value given to the setter is replaced on the next read. A CreatedAt of 18:30 reads
        // as 01:30 of the following day.
        [NonPersistent]
        [VisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Thời gian tạo")]
        [ModelDefault("EditMask", "dd/MM/yyyy HH:mm:ss")]
        [ModelDefault("DisplayFormat", "dd/MM/yyyy HH:mm:ss")]
        public DateTime ThoiGianTao {
            get {
                thoiGianTao = CreatedAt.AddHours(7);// cộng thêm 7 tiếng
                return thoiGianTao;
            }
            set => SetPropertyValue("ThoiGianTao", ref thoiGianTao, value);
        }

        [Browsable(false)]
        [VisibleInDetailView(false), VisibleInListView(false), VisibleInLookupListView(false)]
        [XafDisplayName("Mới tạo")]
        public bool IsNewObject {
            get {
                return Session.IsNewObject(this);
            }
        }

        // Stored in the ForbiddenToDelete column; read-only in views, so in the UI only the two
        // protection actions change it.
        [VisibleInDetailView(false)]
        [VisibleInListView(true)]
        [ModelDefault("AllowEdit", "False")]
        [XafDisplayName("Protection")]
        [Index(98)]
        [Persistent("ForbiddenToDelete")]
        public bool Protection
        {
            get => protection;
            set => SetPropertyValue("Protection", ref protection, value);
        }

        [Browsable(false)]
        [NonPersistent]
        public virtual string NoiDungGuiToiTelegram { get; set; }

        XPCollection<AuditDataItemPersistent> auditTrail;

        [Browsable(false)]
        Thread newThread;
        // The audit records are loaded through the object's weak reference on first read and
        // cached in auditTrail for the life of the instance.
        [XafDisplayName("Lịch sử chỉnh sửa")]
        [Appearance("MasterBaseObject-AuditTrail-AnThuocTinh", Criteria = "!IsCurrentUserInRole('AuditTrailViewer')", Context = "DetailView", Visibility = ViewItemVisibility.Hide)]
        [Index(99)]
        public XPCollection<AuditDataItemPersistent> AuditTrail
        {
            get
            {
                if (auditTrail == null)
                {
                    auditTrail = AuditedObjectWeakReference.GetAuditTrail(Session, this);
                }
                return auditTrail;
            }
        }

        // Rounds toward positive infinity at the given decimals by scaling, taking the ceiling and
        // scaling back. RoundUp(2.341, 2) gives 234.1, then 235, then 2.35; RoundUp(-2.349, 2)
        // gives -2.34.
        public double RoundUp(double number, int decimalPlaces)
        {
            return Math.Ceiling(number * Math.Pow(10, decimalPlaces)) / Math.Pow(10, decimalPlaces);
        }

        // Finds a stored report by display name, binds list as its data source, exports it to an
        // in-memory PDF and mails it as the only attachment with an HTML body. Outcomes come back
        // as status strings, not exceptions. One string means sent, one means no report had that
        // name and no mail went out, and one covers any exception, such as a null _emails array.
        public string TaoReportVaGuiEmail(String _tenReport, object list, String _tenTepPDFDinhKem, String _subject,String[] _emails, String _body)
        {
            try
            {
                IReportDataV2 reportData = Session.FindObject<ReportDataV2>(new BinaryOperator("DisplayName", _tenReport));
                if (reportData != null)
                {
                    XtraReport report = ReportDataProvider.ReportsStorage.LoadReport(reportData);
                    report.DataSource = list;
                    MemoryStream stream = new MemoryStream();
                    report.ExportToPdf(stream);
                    // The stream is rewound after export so the attachment reads the PDF from its
                    // first byte.
                    stream.Seek(0, SeekOrigin.Begin);
                    Attachment attachment = new Attachment(stream, _tenTepPDFDinhKem, "application/pdf");
                    MailMessage message = new MailMessage();
                    message.IsBodyHtml = true;
                    message.Subject = _subject;
                    message.Attachments.Add(attachment);
                    message.From = new MailAddress("invoices@mail.example", "RENTEVEL App");
                    // An empty recipient array falls back to a fixed administrator address, so the
                    // message always has a recipient; a malformed address makes Add throw and ends
                    // in the failure status.
                    if (_emails.Length != 0)
                    {
                        foreach (String _email in _emails)
                        {
                            message.To.Add(_email);
                        }
                    }
                    else
                    {
                        message.To.Add("admin@mail.example");
                    }
                    message.Body = _body;
                    new Email().Send(message);
                    stream.Close();
                    stream.Flush();

                    return "Gửi email thành công";
                }
                else return "Gửi email thành công - Không tồn tại Report.";

            }
            catch (Exception ex)
            {
                return "Gửi email không thành công";
            }
        }

        // Starts the post on a new thread and returns at once, so the caller gets no result or
        // exception from it. The thread is kept in newThread, which the worker reads when it ends,
        // and a second call on this object replaces that field.
        public void GuiBaoCaoToiSlack(string webhook, string text, string title, List<Slack.Webhooks.SlackField> fields)
        {
            newThread = new Thread(() => FunctionGuiBaoCaoToiSlack(webhook, text, title, fields));
            newThread.Start();
        }


        // One Slack attachment carries the title, text, fields, the current user name and this
        // assembly's version, and is posted as a message to the webhook. It ends by aborting its own
        // thread when that is still the one in newThread, so a later post's thread is left to run.
        public void FunctionGuiBaoCaoToiSlack(string webhook, string text, string title, List<Slack.Webhooks.SlackField> fields)
        {
            // ServicePointManager is process-wide, so this sets TLS 1.2 for every later connection
            // in the application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            Version version = DevExpress.ExpressApp.Utils.Reflection.AssemblyHelper.GetVersion(this.GetType().Assembly);
            // Timestamp is Unix time in whole seconds cut to Int32: a moment 90.7 seconds after
            // the epoch becomes 90.
            var attachment = new Slack.Webhooks.SlackAttachment
            {
                Pretext = ":rentevel: Narzil App's Reporter",
                AuthorIcon = "https://icons.example/author.png",
                AuthorLink = "https://profile.example",
                AuthorName = "User: " + DevExpress.ExpressApp.SecuritySystem.CurrentUserName,
                Color = "#36a64f",
                Title = title,
                Text = text,
                Fields = fields,
                Footer = "<https://vendor.example | *Narzil App* version " + version + " - Một sản phẩm của Vendor>",
                FooterIcon = "https://icons.example/app.png",
                Timestamp = (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds
            };

            var attachments = new List<Slack.Webhooks.SlackAttachment>();
            attachments.Add(attachment);
            var message = new Slack.Webhooks.SlackMessage
            {
                Attachments = attachments
            };

            var slackClient = new Slack.Webhooks.SlackClient(webhook);
            slackClient.Post(message);

            if (newThread == Thread.CurrentThread)
            {
                newThread.Abort();
            }
        }
    }
}
