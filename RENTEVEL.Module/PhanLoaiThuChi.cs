/*
 * Entry types for NhatKyThuChi; GoogleDocsImporterItems maps text codes 0, 1 and 2 onto them.
 */
using DevExpress.ExpressApp.DC;

namespace RENTEVEL.Module
{

    public enum PhanLoaiThuChi
    {
        [XafDisplayName("None")]
        None = 0,
        [XafDisplayName("Thu")]
        Thu = 1,
        [XafDisplayName("Chi")]
        Chi = 2
    }
    
}
