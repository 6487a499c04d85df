/*
 * Passes add, edit, list, paged-list and delete requests for CtInfo to the ICtDAL made by
 * DataAccess.CreateCt, through one shared instance that adds no logic of its own.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class CtBLL
    {
        #region singleton pattern
        private CtBLL() { }

        private static CtBLL instance = null;

        private static readonly ICtDAL dal = DataAccess.CreateCt();

        private static object o = new object();

        public static CtBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new CtBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 

        public bool Add(CtInfo ctInfo, out int errorcode)
        {
            return dal.Add(ctInfo, out errorcode);
        }

        public bool Edit(CtInfo ctInfo, out int errorcode)
        {
            return dal.Edit(ctInfo, out errorcode);
        }

        /// <summary>
        /// Unlike GetPagedCtList, this takes no page arguments and reports no count.
        /// </summary>
        public bool GetCtList(ref IList<CtInfo> list)
        {
            return dal.GetCtList(ref list);
        }

        /// <summary>
        /// pageIndex and pageSize go through unchecked and recordCount comes from the data layer;
        /// if recordCount is the total row count, a pageSize of 10 with 25 rows means a caller
        /// needs 3 pages.
        /// </summary>
        public bool GetPagedCtList(ref IList<CtInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            return dal.GetPagedCtList(ref list, pageIndex, pageSize, out recordCount);
        }

        public bool Delete(Guid[] ctidArr, out int errorcode)
        {
            return dal.Delete(ctidArr, out errorcode);
        }
    }
}
