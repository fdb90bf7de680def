/*
 * A persistent alias is computed from its expression and has nothing of its own to store, so each member
 * that carries [PersistentAlias] is made read-only in views.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;

namespace RENTEVEL.Module
{
    public static class CalculatedPersistentAliasHelper
    {
        public static void CustomizeTypesInfo(ITypesInfo typesInfo)
        {
            foreach (ITypeInfo typeInfo in typesInfo.PersistentTypes)
            {
                foreach (IMemberInfo memberInfo in typeInfo.OwnMembers)
                {
                    if (memberInfo.FindAttribute<PersistentAliasAttribute>() != null)
                    {
                        memberInfo.AddAttribute(new ModelDefaultAttribute("AllowEdit", "False"));
                    }
                }
            }
        }
    }
}
