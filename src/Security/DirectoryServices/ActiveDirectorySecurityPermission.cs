/*
 * Permission that passes only when an email belongs to a named directory group, checked through
 * IsActiveDirectoryMemberOf. Demand is the only working member; the remaining IPermission and
 * ISecurityEncodable members throw NotSupportedException. The attribute form builds this
 * permission from a per-thread email and the group name set on the attribute.
 */
using System;
using System.Security;
using System.Security.Permissions;


namespace Infrastructure.Security.DirectoryServices
{
    /// <example>
    /// var instance = new ActiveDirectorySecurityPermission(email, groupName);
    /// instance.Demand();
    /// </example>
    public class ActiveDirectorySecurityPermission : IPermission, ISecurityEncodable
    {
        #region private properties
        private string _email;
        private string _groupName;
        #endregion


        #region Public Properties
        public string EMail
        {
            get => _email;
            set => _email = value;
        }

        public string GroupName
        {
            get => _groupName;
            set => _groupName = value;
        }
        #endregion


        #region Construction
        /// <summary>
        /// Neither value is validated here; both are used only when Demand runs.
        /// </summary>
        public ActiveDirectorySecurityPermission(string email, string groupName)
        {
            GroupName = groupName;
            EMail = email;
        }
        #endregion


        public void Demand()
        {
            // Each Demand queries the directory afresh; group matching is by the group's common
            // name at the start of each distinguished name.
            if (!EMail.IsActiveDirectoryMemberOf(GroupName))
            {
                // The message names both the email and the group that was required.
                throw new SecurityException(string.Format("{0} isn't member of {1}", EMail, GroupName));
            }
        }

        #region Not implemented

        /// <summary>
        /// Implemented explicitly, so these members are reachable only through the interface and
        /// always throw.
        /// </summary>
        IPermission IPermission.Copy()
        {
            throw new NotSupportedException();
        }

        IPermission IPermission.Intersect(IPermission target)
        {
            throw new NotSupportedException();
        }

        bool IPermission.IsSubsetOf(IPermission target)
        {
            throw new NotSupportedException();
        }

        IPermission IPermission.Union(IPermission target)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Ignored
        void ISecurityEncodable.FromXml(SecurityElement e)
        {
            throw new NotSupportedException();
        }

        SecurityElement ISecurityEncodable.ToXml()
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <example>
    /// [ActiveDirectorySecurityPermission(SecurityAction.Demand, GroupName = groupName)]
    /// public static void GetSomething() {
    ///     ActiveDirectorySecurityPermissionAttribute.EMail = email;
    /// }
    /// </example>
    public class ActiveDirectorySecurityPermissionAttribute : CodeAccessSecurityAttribute
    {
        /// <summary>
        /// Each thread sees its own copy, which starts as null, so the caller must set it on the
        /// same thread before the permission is created.
        /// </summary>
        [ThreadStatic]
        public static string EMail;

        private string _groupName;

        public ActiveDirectorySecurityPermissionAttribute(SecurityAction action)
            : base(action)
        {
        }

        /// <summary>
        /// Reads the calling thread's EMail at the moment of creation, pairing it with this
        /// attribute's GroupName.
        /// </summary>
        public override IPermission CreatePermission() { return new ActiveDirectorySecurityPermission(EMail, GroupName); }

        public string GroupName
        {
            get => _groupName;
            set => _groupName = value;
        }
    }
}
