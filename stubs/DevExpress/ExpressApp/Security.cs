// Stand-in for XAF security: the current user, the PermissionPolicy user and role classes (the permissions the
// Updater adds are stored on the role, not enforced: enforcing them is the host's part), and the authentication
// base types that CustomAuthentication builds on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp
{
    public static class SecuritySystem
    {
        static PermissionPolicyUser currentUser;

        public static object CurrentUser => currentUser;
        public static object CurrentUserId => currentUser?.Oid;
        public static string CurrentUserName => currentUser?.UserName ?? "";

        internal static void SetUser(object user) => currentUser = (PermissionPolicyUser)user;

        internal static bool IsCurrentUserInRole(string roleName) => currentUser != null && currentUser.Roles.Any(r => r.Name == roleName);
    }
}

namespace DevExpress.ExpressApp.Security
{
    public static class SecurityOperations
    {
        public const string Read = "Read";
        public const string Write = "Write";
        public const string ReadWriteAccess = "Read;Write";
    }

    public interface IAuthenticationStandard { }

    public class AuthenticationStandardLogonParameters
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class AuthenticationException : Exception
    {
        public AuthenticationException(string userName, string message) : base(message) { UserName = userName; }
        public string UserName { get; }
    }

    public abstract class AuthenticationBase
    {
        public virtual void Logoff() { }
        public virtual void ClearSecuredLogonParameters() { }
        public abstract object Authenticate(IObjectSpace objectSpace);
        public virtual void SetLogonParameters(object logonParameters) { }
        public virtual IList<Type> GetBusinessClasses() => Type.EmptyTypes;
        public virtual bool AskLogonParametersViaUI => false;
        public virtual object LogonParameters => null;
        public virtual bool IsLogoffEnabled => false;
    }

    public class SecurityStrategyComplex
    {
        /// <summary>
        /// userType and roleType are ignored in this stub, unlike XAF, which keeps them as the
        /// strategy's user and role types.
        /// </summary>
        public SecurityStrategyComplex(Type userType, Type roleType, AuthenticationBase authentication) { Authentication = authentication; }
        public AuthenticationBase Authentication { get; }
    }
}

namespace DevExpress.Persistent.BaseImpl.PermissionPolicy
{
    public class PermissionPolicyUser : BaseObject
    {
        string userName;
        bool isActive = true;
        bool changePasswordOnFirstLogon;
        string storedPassword;
        readonly List<PermissionPolicyRole> roles = new List<PermissionPolicyRole>();

        public PermissionPolicyUser(Session session) : base(session) { }

        public string UserName { get => userName; set => SetPropertyValue(nameof(UserName), ref userName, value); }
        public bool IsActive { get => isActive; set => SetPropertyValue(nameof(IsActive), ref isActive, value); }
        public bool ChangePasswordOnFirstLogon { get => changePasswordOnFirstLogon; set => SetPropertyValue(nameof(ChangePasswordOnFirstLogon), ref changePasswordOnFirstLogon, value); }
        public string StoredPassword { get => storedPassword; set => SetPropertyValue(nameof(StoredPassword), ref storedPassword, value); }

        /// <summary>
        /// Roles are kept in a plain list on the user, and each read builds a new collection over
        /// that list that skips deleted roles. Adding a role only marks the user changed, unlike
        /// XPO, which stores a many-to-many association link.
        /// </summary>
        public XPCollection<PermissionPolicyRole> Roles => new XPCollection<PermissionPolicyRole>(Session, () => roles.Where(r => !r.IsDeleted), role =>
        {
            roles.Add(role);
            Session.MarkChanged(this);
        });

        // Keeps a salted SHA-256 hash of the password, never the password itself.
        public void SetPassword(string password)
        {
            string salt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            using (var sha = SHA256.Create())
            {
                StoredPassword = salt + ":" + Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
            }
        }
    }

    public class PermissionPolicyRole : BaseObject
    {
        string name;
        bool isAdministrative;

        public PermissionPolicyRole(Session session) : base(session) { }

        public string Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }
        public bool IsAdministrative { get => isAdministrative; set => SetPropertyValue(nameof(IsAdministrative), ref isAdministrative, value); }

        public XPCollection<PermissionPolicyUser> Users => new XPCollection<PermissionPolicyUser>(Session, () => Session.Query<PermissionPolicyUser>().Where(u => u.Roles.Contains(this)), user => user.Roles.Add(this));

        // What the Add*Permission calls were given, one line each: kind, target, operations, member, criteria, state.
        public List<string> Permissions { get; } = new List<string>();

        public void AddObjectPermission<T>(string operations, string criteria, SecurityPermissionState state) => Permissions.Add($"Object|{typeof(T).Name}|{operations}||{criteria}|{state}");
        public void AddNavigationPermission(string itemPath, SecurityPermissionState state) => Permissions.Add($"Navigation|{itemPath}||||{state}");
        public void AddMemberPermission<T>(string operations, string members, string criteria, SecurityPermissionState state) => Permissions.Add($"Member|{typeof(T).Name}|{operations}|{members}|{criteria}|{state}");
        public void AddTypePermissionsRecursively<T>(string operations, SecurityPermissionState state) => Permissions.Add($"Type|{typeof(T).Name}|{operations}|||{state}");
    }
}

namespace DevExpress.ExpressApp
{
    // An error whose message is meant for the user, as XAF shows it.
    public class UserFriendlyException : Exception
    {
        public UserFriendlyException(string message) : base(message) { }
    }
}
