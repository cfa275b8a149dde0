/*
 * Decides whether a Windows identity holds given registry or directory rights by folding an ACL's
 * rules into an allowed and a denied bit mask. Each subclass constructor reads the rules and
 * passes them to Evaluate. It also passes delegates that pick out each rule's rights and its deny
 * flag. The Can methods then test those masks through Has. Because the evaluation runs only in the
 * constructor, the answers stay fixed to the ACL as read at construction.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace log4net.Util
{
    /// <summary>
    /// Evaluates ACL rules for an identity (its user and group SIDs): a right is granted when an
    /// allow rule gives it and no deny rule takes it. Throws where the ACL cannot be read.
    /// </summary>
    internal abstract class UserAccessRights
    {
        /// <summary>
        /// This is the union of rights from every allow rule that names the user or one of its
        /// groups. m_denied is the same union taken over deny rules.
        /// </summary>
        private int m_allowed;
        private int m_denied;

        protected void Evaluate(AuthorizationRuleCollection rules, WindowsIdentity identity, Func<AuthorizationRule, int> rightsOf, Func<AuthorizationRule, bool> isDeny)
        {
            foreach (AuthorizationRule rule in rules)
            {
                SecurityIdentifier sid = rule.IdentityReference as SecurityIdentifier;
                // Rules for other SIDs are skipped, and so are rules whose identity is not a
                // SecurityIdentifier. A null Groups list means only the user SID can match.
                if (sid == null || !(sid.Equals(identity.User) || (identity.Groups != null && identity.Groups.Contains(sid))))
                    continue;
                if (isDeny(rule))
                    m_denied |= rightsOf(rule);
                else
                    m_allowed |= rightsOf(rule);
            }
        }

        protected bool Has(int rights)
        {
            // Every requested bit must be allowed and none denied, whatever the order of the
            // rules. For example, allow 0b0110 and deny 0b0100 give Has(0b0010) true and
            // Has(0b0110) false.
            return (m_allowed & rights) == rights && (m_denied & rights) == 0;
        }
    }

    internal class UserRegistryAccessRights : UserAccessRights
    {
        public UserRegistryAccessRights(RegistryKey key, WindowsIdentity identity)
        {
            // The true, true arguments take both explicit and inherited rules. The identities come
            // back as SecurityIdentifier, which the match in Evaluate needs.
            AuthorizationRuleCollection rules = key.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            Evaluate(rules, identity, r => (int)((RegistryAccessRule)r).RegistryRights, r => ((RegistryAccessRule)r).AccessControlType == AccessControlType.Deny);
        }

        public bool CanWriteKey() { return Has((int)RegistryRights.WriteKey); }

        public bool CanCreateSubKey() { return Has((int)RegistryRights.CreateSubKey); }

        public bool CanChangePermissions() { return Has((int)RegistryRights.ChangePermissions); }
    }

    internal class UserFileAccessRights : UserAccessRights
    {
        public UserFileAccessRights(string path, WindowsIdentity identity)
        {
            AuthorizationRuleCollection rules = new System.IO.DirectoryInfo(path).GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
            Evaluate(rules, identity, r => (int)((FileSystemAccessRule)r).FileSystemRights, r => ((FileSystemAccessRule)r).AccessControlType == AccessControlType.Deny);
        }

        public bool CanChangePermissions() { return Has((int)FileSystemRights.ChangePermissions); }
    }
}
