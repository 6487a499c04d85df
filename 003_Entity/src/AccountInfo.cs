/*
 * Bundles one UserInfo, one RoleInfo and one PermissionInfo. Each starts as a fresh empty
 * instance, so reading a property never yields null unless a caller assigns null.
 */
namespace Entity
{
    public class AccountInfo
    {
        public UserInfo Userinfo
        {
            get { return userInfo; }
            set { userInfo = value; }
        }

        public RoleInfo Roleinfo
        {
            get { return roleInfo; }
            set { roleInfo = value; }
        }

        public PermissionInfo Permissioninfo
        {
            get { return permissionInfo; }
            set { permissionInfo = value; }
        }

        private UserInfo userInfo = new UserInfo();
        private RoleInfo roleInfo = new RoleInfo();
        private PermissionInfo permissionInfo = new PermissionInfo();
    }
}
