/*
 * Serves as the parameter object of the owner-change action. Its lookup lists only users whose
 * IsActive is true, and the action fetches the chosen user again by UserName.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Xpo;

namespace RENTEVEL.Module
{
    [DomainComponent]
    [NonPersistent]
    [XafDisplayName("Thay đổi chủ sở hữu")]
    public class ObjectOwnerChange
    {
        public ObjectOwnerChange()
        {
        }
        [DataSourceCriteria("[IsActive] = True")]
        [XafDisplayName("Người tạo")]
        public PermissionPolicyUser ObjectOwner { get; set; }
    }
}
