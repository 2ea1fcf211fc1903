using System.DirectoryServices;


namespace Infrastructure.Security.DirectoryServices
{
    public static class StringExtensions
    {
        /// <summary>
        /// Given a valid DNS format email, it retrieves all the group the email is related to.
        /// </summary>
        /// <param name="value">Valid email in DNS format</param>
        /// <returns>String array containing all groups the email maps onto.</returns>
        public static string[] GetActiveDirectoryGroups(this string value)
        {
            // Null is accepted and treated as an empty email by the search.
            return ActiveDirectoryUtil.GetGroupsFromRoot(value);
        }

        /// <summary>
        /// Discover whether the provided email is member of a groupname
        /// </summary>
        /// <param name="value">Valid email in DNS format</param>
        /// <param name="groupName">Group name (common name of the group)</param>
        /// <returns>true when found. otherwise, false</returns>
        public static bool IsActiveDirectoryMemberOf(this string value, string groupName)
        {
            // True only when one of the user's memberof entries starts with "CN=groupName,". Each
            // call runs a fresh directory search.
            return ActiveDirectoryUtil.IsMemberOf(value, groupName);
        }

        /// <summary>
        /// Validates the authenitcation process for the provided user.
        /// </summary>
        /// <param name="value">Valid email in DNS format</param>
        /// <param name="domain">Domain of the user account</param>
        /// <param name="password">Password creditential</param>
        /// <param name="validationMessage">
        /// read-only parameter informing the reason why the process, reason
        /// is not described by the function logic status</param>
        /// <returns>true when the process was fine and the logon status. otherwise, false</returns>
        public static bool ActiveDirectoryValidation(this string value, string domain, string password, out string validationMessage)
        {
            // Always treats value as an email, so only the part before '@' is sent as the user
            // name. A value without '@' is passed whole.
            return ActiveDirectoryUtil.ValidateLogonUser(value, domain, password, out validationMessage);
        }
    }
}
