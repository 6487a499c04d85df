/*
 * Writes a batch of RoleInfo records in one call through the IRoleDAL from DataAccess.CreateRole;
 * the class offers no other operation.
 */
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;


namespace BLL
{
    public class RoleBLL
    {
        #region singleton pattern
        private RoleBLL() { }
        private static RoleBLL instance = null;
        private static readonly IRoleDAL dal = DataAccess.CreateRole();
        private static object o = new object();
        public static RoleBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new RoleBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 
        
        /// <summary>
        /// The whole roleList is handed over at once, so one bool and one errorcode cover the
        /// entire batch.
        /// </summary>
        public bool AddBatch(IList<RoleInfo> roleList, out int errorcode)
        {
            return dal.AddBatch(roleList, out errorcode);
        }
    }
}
