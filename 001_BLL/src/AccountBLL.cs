/*
 * Hands login checks and password changes to one account data-access object, created by
 * DataAccess.CreateAccount when the class is first used and shared through the single lazily built
 * instance.
 */
using System;

using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class AccountBLL
    {
          #region singleton pattern
        private AccountBLL() { }

        private static AccountBLL instance = null;

        private static readonly IAccountDAL dal = DataAccess.CreateAccount();

        private static object o = new object();

        public static AccountBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        // Second null check, made under the lock, so two threads that both passed
                        // the first check still create only one instance.
                        if (instance == null)
                        {
                            instance = new AccountBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 


        /// <summary>
        /// accountInfo goes by ref so the data layer can fill it in; the bool result and errorcode
        /// come back from it unchanged.
        /// </summary>
        public bool CheckLogin(Guid ayid, ref AccountInfo accountInfo, RoleTypeEnum roleType, string userid, string password, out int errorcode)
        {
            return dal.CheckLogin(ayid, ref accountInfo, roleType, userid, password, out errorcode);
        }

        public bool ChangePassword(string userid, string sourcePassword, string password, RoleTypeEnum roleType, out int errorcode)
        {
            return dal.ChangePassword(userid, sourcePassword, password, roleType, out errorcode);
        }

    
    }
}
