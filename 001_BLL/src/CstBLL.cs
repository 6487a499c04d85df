/*
 * Forwards saves, lookups and deletes of CstInfo rows to one ICstDAL from DataAccess.CreateCst,
 * reached through a lazily created shared instance.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class CstBLL
    {
        #region singleton pattern
        private CstBLL() { }

        private static CstBLL instance = null;

        private static readonly ICstDAL dal = DataAccess.CreateCst();

        private static object o = new object();

        public static CstBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new CstBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// The whole list goes to the data layer in one call, so one bool and one errorcode
        /// describe the outcome for all of it.
        /// </summary>
        public bool AddOrUpdate(IList<CstInfo> list,out int errorcode)
        {
            return dal.AddOrUpdate(list, out errorcode);
        }

        /// <summary>
        /// Filters by both ayid and clid; the ref list holds whatever the data layer leaves in it.
        /// </summary>
        public bool GetAllList(ref IList<CstInfo> list, Guid ayid, Guid clid)
        {
            return dal.GetAllList(ref list, ayid, clid);
        }

        public bool DeleteCst(Guid[] ids, out int errorcode)
        {
            return dal.DeleteCst(ids, out errorcode);
        }
    }
}
