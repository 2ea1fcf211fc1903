/*
 * Tests the directory helpers against the accounts and groups of the directory the tests run in.
 * Group lookup is tested by mail, as are membership checks, permission demands through the
 * permission object and the attribute, and logon validation by mail or by user name.
 */
using System.Security;
using System.Security.Permissions;
using Infrastructure.Security.DirectoryServices;
using Xunit;

namespace Infrastructure.Tests
{
    public class DirectoryServicesTests
    {
        [Fact]
        public void Groups_AreTheSortedMemberOfValuesOfTheUserWithThatMail()
        {
            // Groups come back as full distinguished names in sorted order, while IsMemberOf is
            // given only the short group name.
            Assert.Equal(new[] { "CN=Admins,OU=Groups,DC=example,DC=com", "CN=Users,OU=Groups,DC=example,DC=com" }, "ana@example.com".GetActiveDirectoryGroups());
            Assert.True(ActiveDirectoryUtil.IsMemberOf("ana@example.com", "Admins"));
            Assert.False("rui@example.com".IsActiveDirectoryMemberOf("Admins"));
            // A mail with no matching user gives an empty list, not an exception.
            Assert.Empty(ActiveDirectoryUtil.GetGroupsFromRoot("nobody@example.com"));
        }

        [Fact]
        public void Permission_DemandsMembership()
        {
            new ActiveDirectorySecurityPermission("ana@example.com", "Admins").Demand();
            // A failed Demand throws a SecurityException whose message is the mail, "isn't member
            // of", then the group.
            Assert.Equal("rui@example.com isn't member of Admins",
                Assert.Throws<SecurityException>(() => new ActiveDirectorySecurityPermission("rui@example.com", "Admins").Demand()).Message);

            var attribute = new ActiveDirectorySecurityPermissionAttribute(SecurityAction.Demand) { GroupName = "Admins" };
            // EMail is static, so it has to be set before CreatePermission, and it applies to
            // every attribute instance.
            ActiveDirectorySecurityPermissionAttribute.EMail = "ana@example.com";
            attribute.CreatePermission().Demand();
            ActiveDirectorySecurityPermissionAttribute.EMail = "rui@example.com";
            Assert.Throws<SecurityException>(() => attribute.CreatePermission().Demand());
        }

        [Fact]
        public void Logon_ValidatesByMailOrUserNameThroughLogonUser()
        {
            string message;
            Assert.True("ana@example.com".ActiveDirectoryValidation("example", "Ana-Secret-1", out message));
            // A successful validation leaves the message empty.
            Assert.Equal(string.Empty, message);
            Assert.True(ActiveDirectoryUtil.ValidateLogonUser("ana", "Example", "Ana-Secret-1", ActiveDirectoryUtil.UserIdEnum.Username, out message));
            // The password differs only in letter case and is refused, and the message then
            // explains the failure.
            Assert.False(ActiveDirectoryUtil.ValidateLogonUser("ana@example.com", "example", "ana-secret-1", out message));
            Assert.NotEmpty(message);
        }
    }
}
