using System.Runtime.InteropServices;
using NLog;

namespace Zenlatec.Hurricane.Lib.Core.Windows
{
    /// <summary>
    /// Local group membership, through netapi32.
    /// </summary>
    public static class AccessRights
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const int ErrorMemberInAlias = 1378;

        /// <summary>
        /// Local groups, named by their member names.
        /// </summary>
        public enum UserGroup
        {
            Everyone
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct LocalGroupMembersInfo3
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            public string DomainAndName;
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetLocalGroupAddMembers(string serverName, string groupName, int level,
            ref LocalGroupMembersInfo3 buf, int totalEntries);

        /// <summary>
        /// Adds the user (e.g. "IIS AppPool\Pool") to the local group. Returns the Win32 status:
        /// 0 on success, also when the user already is a member.
        /// </summary>
        public static int AddUserToGroup(string user, UserGroup group)
        {
            var member = new LocalGroupMembersInfo3 { DomainAndName = user };
            var status = NetLocalGroupAddMembers(null, group.ToString(), 3, ref member, 1);
            if (status == ErrorMemberInAlias)
            {
                Logger.Debug("{0} is already a member of {1}.", user, group);
                status = 0;
            }
            Logger.Debug("Adding {0} to group {1} gave status {2}.", user, group, status);
            return status;
        }
    }
}
