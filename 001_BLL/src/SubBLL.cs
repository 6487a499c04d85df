/*
 * Provides one shared instance for SubInfo work: add, edit, paged and full lists, lookups by exid,
 * by an array of exids or by subid, and deletion, all passed to the ISubDAL from
 * DataAccess.CreateSub. Two methods return composite records instead, one as SubInfo and one as
 * CompositesubInfo, so callers must choose by the element type they need.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class SubBLL
    {
        #region singleton pattern
        private SubBLL() { } 
        private static SubBLL instance = null;
        private static readonly ISubDAL dal = DataAccess.CreateSub();
        private static object o = new object();
        public static SubBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new SubBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 
        
        public bool Add(SubInfo subInfo, out int errorcode)
        {
            return dal.Add(subInfo, out errorcode);
        }

        public bool Edit(SubInfo subInfo, out int errorcode)
        {
            return dal.Edit(subInfo, out errorcode);
        }

        public bool GetPagedList(ref IList<SubInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            return dal.GetPagedList(ref list, pageIndex, pageSize, out recordCount);
        }

        /// <summary>
        /// Returns the full list with recordCount, without paging.
        /// </summary>
        public bool GetAllList(ref IList<SubInfo> list, out int recordCount)
        {
            return dal.GetAllList(ref list, out recordCount);
        }

        /// <summary>
        /// The meaning of excluded is left to the data layer; it is passed on unchanged.
        /// </summary>
        public bool GetSubByExid(ref IList<SubInfo> list, Guid exid, bool excluded)
        {
            return dal.GetSubByExid(ref list, exid, excluded);
        }

        /// <summary>
        /// The array form takes no excluded flag, unlike GetSubByExid.
        /// </summary>
        public bool GetSubByExids(ref IList<SubInfo> list, Guid[] exidArr)
        {
            return dal.GetSubByExids(ref list, exidArr);
        }

        public bool GetCompositesubByExid(ref IList<SubInfo> list, Guid exid)
        {
            return dal.GetCompositesubByExid(ref list, exid);
        }

        /// <summary>
        /// The only method here that returns an entity directly rather than a bool; what an unknown
        /// subid yields is up to the data layer.
        /// </summary>
        public SubInfo GetSubById(Guid subid)
        {
            return dal.GetSubById(subid);
        }

        /// <summary>
        /// Note the capital S: GetCompositeSubByExids fills CompositesubInfo rows from several
        /// exids, while GetCompositesubByExid above fills SubInfo rows for one.
        /// </summary>
        public bool GetCompositeSubByExids(ref IList<CompositesubInfo> list, Guid[] exidArr)
        {
            return dal.GetCompositeSubByExids(ref list, exidArr);
        }
        
        public bool Delete(Guid[] subidArr, out int errorcode)
        {
            return dal.Delete(subidArr, out errorcode);
        }
    }
}
