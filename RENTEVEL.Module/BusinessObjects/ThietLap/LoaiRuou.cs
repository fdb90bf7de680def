/*
 * Defines a wine type record with a name of at most 100 characters. SoNgayGui is marked
 * non-persistent and hidden, so it keeps its value only in memory for the object's lifetime and is
 * never shown in views.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using System.ComponentModel;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Security;

namespace RENTEVEL.Module.BusinessObjects.ThietLap
{
    [DefaultClassOptions, ImageName("BO_Report")]
    [DefaultProperty("TenLoaiRuou")]
    [XafDisplayName("Loại rượu")]
    public class LoaiRuou : MasterBaseObject
    {
        public LoaiRuou(Session session)
            : base(session)
        {
        }
        public override void AfterConstruction()
        {
            base.AfterConstruction();
        }
        string tenLoaiRuou;
        double soNgayGui;
        /// <summary>
        /// Size(100) limits the stored name column to 100 characters.
        /// </summary>
        [Size(100), XafDisplayName("Tên loại rượu")]
        public string TenLoaiRuou
        {
            get
            {
                return tenLoaiRuou;
            }
            set
            {
                SetPropertyValue(nameof(TenLoaiRuou), ref tenLoaiRuou, value);
            }
        }
        /// <summary>
        /// NonPersistent keeps this value out of the database, so it resets to 0 whenever the
        /// object is reloaded.
        /// </summary>
        [Browsable(false)]
        [NonPersistent, Size(100), XafDisplayName("Số ngày gửi tối đa")]
        public double SoNgayGui
        {
            get
            {
                return soNgayGui;
            }
            set
            {
                SetPropertyValue(nameof(SoNgayGui), ref soNgayGui, value);
            }
        }
    }
}
