/*
 * Pulls numbered rows of cells fetched for DocFileID into child GoogleDocsImporterItems records,
 * then turns each record into a NhatKyThuChi entry. The import action asks
 * DNQUtilities.DocsGoogleAPI for the cells and keys every row by the whole number in its first
 * cell. It either adds a new item or refreshes the text fields of the item that already carries
 * that number. The sync action is separate and only has work once the import has filled the
 * collection: it walks the same items and has each one parse its text and create or update its
 * entry. Both actions share only the association collection, and both commit through AutoCommit.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace RENTEVEL.Module.BusinessObjects.Importers
{
    /// <summary>
    /// Header record of one import. It holds the file ID, the moment it was created, a note and a
    /// completion flag, and owns the imported rows through the GoogleDocsImporterItems association;
    /// DocFileID is the text shown when the importer is referenced.
    /// </summary>
    [DefaultClassOptions]
    [ImageName("BO_Report")]
    [NavigationItem("Importer")]
    [DefaultProperty("DocFileID")]
    public class GoogleDocsImporter : BaseObject
    {
        public GoogleDocsImporter(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// XPO calls this only for newly created objects, not when loading saved ones, so DateTime
        /// records when the importer was first made and later loads keep that value.
        /// </summary>
        public override void AfterConstruction()
        {
            base.AfterConstruction();
            DateTime = DateTime.Now;
        }

        /// <summary>
        /// Sync button: each imported row first runs its own conversion (parse its text, resolve
        /// lookups, create or update its NhatKyThuChi) and is then saved. With AutoCommit the
        /// changes are committed after the method returns, and an empty collection simply does
        /// nothing.
        /// </summary>
        [Action(Caption = "Đồng bộ tất cả", ConfirmationMessage = "Are you sure?", ImageName = "Attention", AutoCommit = true)]
        public void ActionConvertMethod()
        {
            if (GoogleDocsImporterItems.Count >= 0 )
            {
                foreach (GoogleDocsImporterItems item in GoogleDocsImporterItems)
                {
                    // Conversion comes before Save so that the parsed dates, amounts and any newly
                    // created journal entry are part of what gets saved.
                    item.ActionConvertMethod();
                    item.Save();
                }
            }
        }

        /// <summary>
        /// Import button: turns every numbered row of the file into a GoogleDocsImporterItems child
        /// or refreshes the one that already exists. Nothing is deleted, so items whose number no
        /// longer appears in the file stay as they are.
        /// </summary>
        [Action(PredefinedCategory.Export, Caption = "Import Sổ quỹ", ConfirmationMessage = "Are you sure?", ImageName = "Attention", AutoCommit = true)]
        public void ActionImportSoQuyMethod()
        {
            // Once HoanThanh is true the import does nothing, so the items of a finished import
            // are no longer changed by the file.
            if (HoanThanh == false)
            {
                DNQUtilities.DocsGoogleAPI docsGoogleAPI = new DNQUtilities.DocsGoogleAPI();
                // The result is treated as a list of rows, each a list of cells; a null or empty
                // result leaves the collection untouched.
                IList<IList<Object>> values = docsGoogleAPI.getKey(DocFileID);
                if (values != null && values.Count > 0)
                {
                    foreach (var row in values)
                    {
                        // Dòng không có số thứ tự (dòng tiêu đề, ô trống, dòng trống) thì bỏ qua
                        if (row.Count > 0 && int.TryParse(row[0].ToString(), out _))
                        {
                            // With an empty collection there is nothing to match, so the row is
                            // added straight away; this branch builds the item exactly as the
                            // not-found branch below does.
                            if (GoogleDocsImporterItems.Count == 0)
                            {
                                // Columns are fixed by position: 0 SoThuTu, 1 TenQuan, 2
                                // SoTaiKhoan, 3 ThoiGianThucHien, 4 NoiDung, 5 SoTien, 6 PhanLoai,
                                // 7 NhaCungCapStr, 8 HoatDongKinhDoanhStr, all kept as text until
                                // conversion.
                                GoogleDocsImporterItems googleDocsImporterItems = new GoogleDocsImporterItems(this.Session);
                                try
                                {
                                    googleDocsImporterItems.SoThuTu = Convert.ToInt32(row[0].ToString());
                                }
                                catch (Exception)
                                {
                                }
                                // Each cell has its own try block because a row shorter than nine
                                // cells makes row[i] throw. The catch swallows that, so only the
                                // missing fields stay null. For example, a five-cell row fills
                                // everything up to NoiDung and leaves SoTien, PhanLoai,
                                // NhaCungCapStr and HoatDongKinhDoanhStr empty.
                                try
                                {
                                    googleDocsImporterItems.TenQuan = row[1].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.SoTaiKhoan = row[2].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.ThoiGianThucHien = row[3].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.NoiDung = row[4].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.SoTien = row[5].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.PhanLoai = row[6].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.NhaCungCapStr = row[7].ToString();
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    googleDocsImporterItems.HoatDongKinhDoanhStr = row[8].ToString();
                                }
                                catch (Exception)
                                {
                                }

                                // Adding through the association collection also sets the item's
                                // GoogleDocsImporter reference. The new item takes part in the
                                // SoThuTu lookup for later rows, so a number repeated further down
                                // updates this item instead of adding a second one.
                                GoogleDocsImporterItems.Add(googleDocsImporterItems);
                            }
                            else
                            {
                                // Matching is by SoThuTu alone and the first item with that number
                                // is taken; this conversion cannot fail because the outer TryParse
                                // already accepted the same text.
                                GoogleDocsImporterItems itemAdd = GoogleDocsImporterItems.Where(a => a.SoThuTu == Convert.ToInt32(row[0].ToString())).FirstOrDefault();
                                if (itemAdd == null)
                                {
                                    // The number is not present yet: build and add a new item the
                                    // same way as the empty-collection branch.
                                    GoogleDocsImporterItems googleDocsImporterItems = new GoogleDocsImporterItems(this.Session);
                                    try
                                    {
                                        googleDocsImporterItems.SoThuTu = Convert.ToInt32(row[0].ToString());
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.TenQuan = row[1].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.SoTaiKhoan = row[2].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.ThoiGianThucHien = row[3].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.NoiDung = row[4].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.SoTien = row[5].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.PhanLoai = row[6].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.NhaCungCapStr = row[7].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        googleDocsImporterItems.HoatDongKinhDoanhStr = row[8].ToString();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    GoogleDocsImporterItems.Add(googleDocsImporterItems);
                                }
                                else
                                {
                                    // Ô trống ở cuối dòng không được trả về: giữ giá trị cũ
                                    string tenQuanString = row.Count > 1 ? row[1].ToString() : itemAdd.TenQuan;
                                    string soTaiKhoanString = row.Count > 2 ? row[2].ToString() : itemAdd.SoTaiKhoan;

                                    // Only values that differ are assigned, and only the text
                                    // columns are refreshed. The parsed fields and the journal
                                    // entry change only when the sync action runs again. TenQuan
                                    // and SoTaiKhoan rely on the Count checks above; the later
                                    // columns index the row directly, and a missing cell throws,
                                    // which keeps the old value.
                                    try
                                    {
                                        if (itemAdd.TenQuan != tenQuanString)
                                        {
                                            itemAdd.TenQuan = tenQuanString;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        if (itemAdd.SoTaiKhoan != soTaiKhoanString)
                                        {
                                            itemAdd.SoTaiKhoan = soTaiKhoanString;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        if (itemAdd.ThoiGianThucHien != row[3].ToString())
                                        {
                                            itemAdd.ThoiGianThucHien = row[3].ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        if (itemAdd.NoiDung != row[4].ToString())
                                        {
                                            itemAdd.NoiDung = row[4].ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        if (itemAdd.SoTien != row[5].ToString())
                                        {
                                            itemAdd.SoTien = row[5].ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        if (itemAdd.PhanLoai != row[6].ToString())
                                        {
                                            itemAdd.PhanLoai = row[6].ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // Worked case: for a seven-cell row, columns 3 to 6 are
                                    // compared and updated, while the reads of columns 7 and 8
                                    // throw and keep the stored NhaCungCapStr and
                                    // HoatDongKinhDoanhStr.
                                    try
                                    {
                                        if (itemAdd.NhaCungCapStr != row[7].ToString())
                                        {
                                            itemAdd.NhaCungCapStr = row[7].ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    try
                                    {
                                        if (itemAdd.HoatDongKinhDoanhStr != row[8].ToString())
                                        {
                                            itemAdd.HoatDongKinhDoanhStr = row[8].ToString();
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Identifier passed to getKey; validation requires it before the importer can be saved,
        /// and the column holds up to 100 characters.
        /// </summary>
        private string docFileID;
        [Size(100)]
        [RuleRequiredField]
        [XafDisplayName("File ID")]
        public string DocFileID
        {
            get { return docFileID; }
            set { SetPropertyValue("DocFileID", ref docFileID, value); }
        }
        /// <summary>
        /// Set once in AfterConstruction; neither action changes it.
        /// </summary>
        private DateTime dateTime;
        [XafDisplayName("Ngày import")]
        public DateTime DateTime
        {
            get { return dateTime; }
            set { SetPropertyValue("DateTime", ref dateTime, value); }
        }
        private string note;
        [Size(100)]
        [XafDisplayName("Ghi chú")]
        public string Note
        {
            get { return note; }
            set { SetPropertyValue("Note", ref note, value); }
        }
        /// <summary>
        /// Read only by the import action, which is skipped while this is true; the sync action
        /// ignores it.
        /// </summary>
        private bool hoanThanh;
        [Size(100)]
        [XafDisplayName("Hoàn thành")]
        public bool HoanThanh
        {
            get { return hoanThanh; }
            set { SetPropertyValue("HoanThanh", ref hoanThanh, value); }
        }




        /// <summary>
        /// One-to-many link to the imported rows, paired by association name with
        /// GoogleDocsImporterItems.GoogleDocsImporter; both actions read it and the import adds to
        /// it.
        /// </summary>
        [Association("GoogleDocsImporter-GoogleDocsImporterItems")]
        [XafDisplayName("Danh sách bảng lương")]
        public XPCollection<GoogleDocsImporterItems> GoogleDocsImporterItems
        {
            get
            {
                return GetCollection<GoogleDocsImporterItems>("GoogleDocsImporterItems");
            }
        }

    }
}
