/*
 * Holds one email address typed into an XAF dialog; as a non-persistent domain component it is
 * never saved and exists only for that view.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using System;

namespace RENTEVEL.Module
{
    [DomainComponent]
    [NonPersistent]
    [XafDisplayName("Email Address")]
    public class NhapVaoEmail
    {
        public NhapVaoEmail()
        {
        }
        [XafDisplayName("Nhập vào email:")]
        public String Email { get; set; }
    }
}
