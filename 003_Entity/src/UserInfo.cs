/*
 * Holds a user account: a string UserId, a code, a name, a Password string, a nullable locked-out
 * value, nullable creation and last-login times, and a list of RoleInfo. AccountInfo embeds one
 * UserInfo alongside a RoleInfo and a PermissionInfo.
 */
using System;
using System.Collections.Generic;

namespace Entity
{
    public class UserInfo
    {
        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        public string UserCode
        {
            get { return userCode; }
            set { userCode = value; }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// An int? rather than a bool, so null, 0 and any other number are all distinct stored
        /// states.
        /// </summary>
        public int? IsLockedOut
        {
            get { return isLockedOut; }
            set { isLockedOut = value; }
        }

        public DateTime? CreateDateTime
        {
            get { return createDateTime; }
            set { createDateTime = value; }
        }

        public DateTime? LastLoginDateTime
        {
            get { return lastLoginDateTime; }
            set { lastLoginDateTime = value; }
        }

        /// <summary>
        /// Unlike the lists on PermissionInfo, this has no initializer, so it is null on a new
        /// object and must be assigned before Add is called.
        /// </summary>
        public IList<RoleInfo> RoleList
        {
            get { return roleList; }
            set { roleList = value; }
        }

        private string userId;
        private string userCode;
        private string userName;
        private string password;
        private int? isLockedOut;
        private DateTime? createDateTime;
        private DateTime? lastLoginDateTime;
        private IList<RoleInfo> roleList;
    }
}
