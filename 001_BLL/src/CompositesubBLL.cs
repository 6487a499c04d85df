/*
 * Single shared entry point for CompositesubInfo records: three add variants, a list lookup by
 * exid, and a single lookup by exid plus comsubname. Each call is forwarded unchanged to the
 * ICompositesubDAL created once from DataAccess.CreateCompositesub.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class CompositesubBLL
    {
        #region singleton pattern
        private CompositesubBLL() { } 
        private static CompositesubBLL instance = null;
        /// <summary>
        /// Static and readonly, so the factory runs once for the type and every caller of Instance
        /// works through the same data-access object.
        /// </summary>
        private static readonly ICompositesubDAL dal = DataAccess.CreateCompositesub();
        private static object o = new object();
        public static CompositesubBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new CompositesubBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 

        public bool Add(CompositesubInfo comsubInfo, out int errorcode)
        {
            return dal.Add(comsubInfo, out errorcode);
        }

        /// <summary>
        /// Add, AddBatchLine and AddSimple take the same arguments and differ only in which
        /// data-layer method they reach, so the choice between them rests on the data layer's
        /// behavior.
        /// </summary>
        public bool AddBatchLine(CompositesubInfo comsubInfo, out int errorcode)
        {
            return dal.AddBatchLine(comsubInfo, out errorcode);
        }

        public bool AddSimple(CompositesubInfo comsubInfo, out int errorcode)
        {
            return dal.AddSimple(comsubInfo, out errorcode);
        }

        public bool GetCompositesubByExid(ref IList<CompositesubInfo> list, Guid exid, out int errorcode)
        {
            return dal.GetCompositesubByExid(ref list, exid, out errorcode);
        }

        /// <summary>
        /// Despite its name, this fills a CompositesubInfo passed by ref, matched on exid and
        /// comsubname.
        /// </summary>
        public bool GetExamsubInfoByComsubname(ref CompositesubInfo comsubInfo, Guid exid, string comsubname, out int errorcode)
        {
            return dal.GetExamsubInfoByComsubname(ref comsubInfo, exid, comsubname, out errorcode);
        }
    }
}
