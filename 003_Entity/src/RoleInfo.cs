/*
 * Holds a role's Guid key, its name, a RoleTypeEnum type and a PermissionInfo.
 */
using System;

namespace Entity
{
    public class RoleInfo
    {
        public Guid RoleId
        {
            get { return roleid; }
            set { roleid = value; }
        }

        public string RoleName
        {
            get { return rolename; }
            set { rolename = value; }
        }

        public RoleTypeEnum RoleType
        {
            get { return roleType; }
            set { roleType = value; }
        }

        /// <summary>
        /// Unlike AccountInfo.Permissioninfo, this field has no initializer, so it is null until
        /// assigned and readers must check it before use.
        /// </summary>
        public PermissionInfo Permissioninfo
        {
            get { return permissionInfo; }
            set { permissionInfo = value; }
        }

        private Guid roleid;
        private string rolename;
        private RoleTypeEnum roleType;
        private PermissionInfo permissionInfo;
    }
}
