/*
 * Forwards SiInfo saves, deletes and lookups to the ISiDAL from DataAccess.CreateSi through one
 * shared instance. Each operation comes in two forms: one keyed by exid and a subid Guid, the
 * other by exid and a comsubname string. The delete and lookup forms also take intype.
 */
using System;
using System.Collections.Generic;
using DALFactory;
using IDAL;
using Entity;

namespace BLL
{
    public class SiBLL
    {
        #region singleton pattern
        private SiBLL() { }

        private static SiBLL instance = null;

        private static readonly ISiDAL dal = DataAccess.CreateSi();

        private static object o = new object();

        public static SiBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new SiBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        public bool AddOrUpdate(IList<SiInfo> list, out int errorcode)
        {
            return dal.AddOrUpdate(list, out errorcode);
        }

        public bool AddOrUpdateComsub(IList<SiInfo> list, out int errorcode)
        {
            return dal.AddOrUpdateComsub(list, out errorcode);
        }

        /// <summary>
        /// Delete and DeleteComsub return only a bool, with no errorcode.
        /// </summary>
        public bool Delete(Guid exid, Guid subid, int intype)
        {
            return dal.Delete(exid, subid, intype);
        }

        public bool DeleteComsub(Guid exid, string compositesubname, int intype)
        {
            return dal.DeleteComsub(exid, compositesubname, intype);
        }

        /// <summary>
        /// The two GetList overloads differ only in their third argument: a Guid subid selects this
        /// one, a string comsubname the next.
        /// </summary>
        public bool GetList(ref IList<SiInfo> list, Guid exid, Guid subid, int intype)
        {
            return dal.GetList(ref list, exid, subid, intype);
        }

        public bool GetList(ref IList<SiInfo> list, Guid exid, string comsubname, int intype)
        {
            return dal.GetList(ref list, exid, comsubname, intype);
        }
    }
}
