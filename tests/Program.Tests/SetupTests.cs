/*
 * Runs the application's database setup on a fresh TestApp and checks what it creates: two users
 * and two roles, the admin user in an administrative role and the other user in "Default".
 */
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using Xunit;

namespace Program.Tests
{
    public class SetupTests
    {
        [Fact]
        public void DatabaseUpdateMakesUsersAndRolesOnce()
        {
            using (var app = new TestApp(null))
            {
                app.Application.Setup();
                var users = app.ObjectSpace.GetObjects<PermissionPolicyUser>(null);
                var roles = app.ObjectSpace.GetObjects<PermissionPolicyRole>(null);
                Assert.Equal(new[] { "Admin", "User" }, users.Select(u => u.UserName).OrderBy(n => n));
                Assert.Equal(new[] { "Administrators", "Default" }, roles.Select(r => r.Name).OrderBy(n => n));
                var user = users.Single(u => u.UserName == "User");
                var admin = users.Single(u => u.UserName == "Admin");
                Assert.Equal("Default", user.Roles.Single().Name);
                Assert.True(admin.Roles.Single().IsAdministrative);
                // Permissions are listed as strings of pipe-separated fields; this one lets the
                // user read only the user record whose Oid matches the current user's id.
                Assert.Equal(7, user.Roles.Single().Permissions.Count);
                Assert.Contains("Object|PermissionPolicyUser|Read||[Oid] = CurrentUserId()|Allow", user.Roles.Single().Permissions);
            }
        }
    }
}
