using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Runtime.InteropServices;


namespace Infrastructure.Security.DirectoryServices
{
    /// <summary>
    /// ActiveDirectoryUtil implements a set of static helper method for 
    /// querying both Local and Remote Directory Services
    /// </summary>
    public static class ActiveDirectoryUtil
    {
        

        /// <remarks>
        /// Useful in User and Group management according to MS http://support.microsoft.com/default.aspx?scid=KB%3BEN-US%3Barticles%3B279048
        /// </remarks>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);


        /// <summary>
        /// Given a valid DNS format email, it retrieves all the group the email is related to.
        /// </summary>
        /// <param name="email">Valid email in DNS format</param>
        /// <returns>String array containing all groups the email maps onto.</returns>
        public static string[] GetGroupsFromRoot(string email)
        {
            // Initial capacity of 10 is only a sizing hint; more groups are still collected.
            var groups = new List<string>(10);

            // Backslash is escaped first so the backslashes added by later replacements are not
            // escaped again. "a*b" becomes "a\2ab", and null becomes empty.
            var escapedEmail = (email ?? string.Empty).Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");

            string filter = String.Format("(&(objectCategory=user)(mail={0}))", escapedEmail);

            string[] propertiesToLoad = { "memberof" };

            // A parameterless DirectoryEntry binds to the default directory of the current
            // security context.
            using (var root = new DirectoryEntry())
            using (var searcher = new DirectorySearcher(root, filter, propertiesToLoad))
            {
                //only one result is expected. 
                var searchResult = searcher.FindOne();

                // No matching user yields an empty array, not null.
                if (null != searchResult)
                {
                    const string memberOf = "memberof";

                    var attributes = searchResult.Properties[memberOf];

                    // memberof holds distinguished names such as "CN=Sales,OU=Groups,...".
                    foreach (string value in attributes)
                    {
                        groups.Add(value);
                    }
                }
            }
            // Sorting uses the default culture-aware string comparison.
            groups.Sort();

            return groups.ToArray();
        }
        /// <summary>
        /// Discover whether the provided email is member of a groupname
        /// </summary>
        /// <param name="email">Valid email in DNS format</param>
        /// <param name="groupName">Group name (common name of the group)</param>
        /// <returns>true when found. otherwise, false</returns>
        public static bool IsMemberOf(string email, string groupName)
        {
            var groups = GetGroupsFromRoot(email);
            // The trailing comma stops prefix clashes: "Sales" matches "CN=Sales,..." but not
            // "CN=Sales Team,...". The match is case-sensitive.
            var foundMatches = groups.Where(g => g.StartsWith(String.Format("CN={0},", groupName)));

            return null != foundMatches.FirstOrDefault();
        }

        /// <summary>
        /// Validates the authenitcation process for the provided user.
        /// </summary>
        /// <param name="email">Valid email in DNS format</param>
        /// <param name="domain">Domain of the user account</param>
        /// <param name="password">Password creditential</param>
        /// <param name="additionalLogonStatus">
        /// read-only parameter informing the reason why the process, reason
        /// is not described by the function logic status</param>
        /// <returns>true when the process was fine and the logon status. otherwise, false</returns>
        public static bool ValidateLogonUser(string email, string domain, string password, out string additionalLogonStatus)
        {
            return ValidateLogonUser(email, domain, password, UserIdEnum.EMail, out additionalLogonStatus);
        }

        public static bool ValidateLogonUser(string userId, string domain, string password, UserIdEnum userIdKind, out string additionalLogonStatus)
        {
            // Network logon (3) with the default provider (0) checks credentials without creating
            // an interactive session.
            const int logon32LogonNetwork = 3;
            const int logon32ProviderDefault = 0;

            // For email ids only the part before '@' is used: "user@domain" becomes "user". Text
            // without '@' is kept whole.
            var username = userIdKind == UserIdEnum.EMail ? userId.Split('@')[0] : userId;
            var handle = IntPtr.Zero;
            var logon = false;
            try
            {
                // User and domain are upper-cased; the password is passed as given. A null domain
                // or userId throws NullReferenceException.
                logon = LogonUser(username.ToUpper(), domain.ToUpper(), password, logon32LogonNetwork,
                                   logon32ProviderDefault, out handle);

                // The last Win32 error is read right after LogonUser, before another call can
                // overwrite it; this relies on SetLastError = true.
                additionalLogonStatus = logon ? String.Empty : new Win32Exception(Marshal.GetLastWin32Error()).Message;

                return logon;
            }
            finally
            {
                // The token is closed even if something throws. It is non-zero only after a
                // successful logon.
                if (IntPtr.Zero != handle)
                {
                    CloseHandle(handle);
                }
            }
        }

        public enum UserIdEnum
        {
            Username, EMail
        }
    }
}
