/*
 * Builds an application with the RENTEVEL module and a complex security strategy, sets it up,
 * optionally logs a user on and grants roles, then opens one object space. Tests use that object
 * space to create objects and to run actions found on their detail views. Disposal logs off, and
 * the assembly attribute runs tests one at a time.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using RENTEVEL.Module;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // The host's part, as the example does it: the application with RENTEVELModule and CustomAuthentication,
    // set up, and a user of tests/Program.Tests/users.txt logged on (the Cognito stand-in's list).
    public class TestApp : IDisposable
    {
        /// <summary>
        /// A null userName skips logon and roles; otherwise the password is the user name plus
        /// "-pass", so "owner" logs on with "owner-pass".
        /// </summary>
        public TestApp(string userName = "owner", params string[] roles)
        {
            Application = new XafApplication();
            Application.Modules.Add(new RENTEVELModule());
            Application.Security = new SecurityStrategyComplex(typeof(PermissionPolicyUser), typeof(PermissionPolicyRole), new CustomAuthentication());
            Application.Setup();
            if (userName != null)
            {
                LogOn(userName, userName + "-pass");
                foreach (string role in roles) AddRole(userName, role);
            }
            // Opened last, after any logon and role changes have been committed.
            ObjectSpace = Application.CreateObjectSpace();
        }

        public XafApplication Application { get; }
        public IObjectSpace ObjectSpace { get; }

        public void LogOn(string userName, string password)
        {
            // The cast requires the authentication's logon parameters to be the standard user-name
            // and password kind.
            var logon = (AuthenticationStandardLogonParameters)Application.Security.Authentication.LogonParameters;
            logon.UserName = userName;
            logon.Password = password;
            Application.Logon();
        }

        public void AddRole(string userName, string roleName)
        {
            IObjectSpace objectSpace = Application.CreateObjectSpace();
            // Looks the role up by name first, so a repeated role name reuses the stored role
            // instead of creating another.
            var role = objectSpace.FindObject<PermissionPolicyRole>(CriteriaOperator("[Name] = ?", roleName)) ?? objectSpace.CreateObject<PermissionPolicyRole>();
            role.Name = roleName;
            // A user with that name must already be stored; these changes go through their own
            // object space and are committed there, apart from ObjectSpace.
            objectSpace.FindObject<PermissionPolicyUser>(CriteriaOperator("[UserName] = ?", userName)).Roles.Add(role);
            objectSpace.CommitChanges();
        }

        /// <summary>
        /// The object is created in the shared ObjectSpace and is not committed here; fill sets its
        /// properties before it is returned.
        /// </summary>
        public T Create<T>(Action<T> fill = null)
        {
            T obj = ObjectSpace.CreateObject<T>();
            fill?.Invoke(obj);
            return obj;
        }

        /// <summary>
        /// Finds the action by caption on a fresh detail view of target; the cast requires it to be
        /// an ObjectMethodAction.
        /// </summary>
        public ObjectMethodAction Action(object target, string caption) => (ObjectMethodAction)Application.CreateDetailView(ObjectSpace, target).FindAction(caption);

        public void Run(object target, string caption, object parameter = null) => Action(target, caption).DoExecute(parameter);

        static DevExpress.Data.Filtering.CriteriaOperator CriteriaOperator(string text, object value) => DevExpress.Data.Filtering.CriteriaOperator.Parse(text, value);

        public void Dispose() => Application.Logoff();
    }
}
