/*
 * Saves, reads and deletes QuesInfo rows keyed by exid and subid, forwarding each call to the
 * IQuesDAL from DataAccess.CreateQuestion through a lazily created shared instance.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class QuesBLL
    {
        #region singleton pattern
        private QuesBLL() { }
        private static QuesBLL instance = null;
        private static readonly IQuesDAL dal = DataAccess.CreateQuestion();
        private static object o = new object();
        public static QuesBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new QuesBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Unlike CstBLL.AddOrUpdate and SiBLL.AddOrUpdate, list goes by ref here, so the data
        /// layer may hand back changed contents after saving.
        /// </summary>
        public bool AddOrUpdate(ref IList<QuesInfo> list, out int errorcode)
        {
            return dal.AddOrUpdate(ref list,out errorcode);
        }

        public bool GetList(ref IList<QuesInfo> list, Guid exid, Guid subid)
        {
            return dal.GetList(ref list, exid, subid);
        }

        /// <summary>
        /// Deletes by the exid and subid pair rather than by an array of ids.
        /// </summary>
        public bool Delete(Guid exid, Guid subid, out int errorcode)
        {
            return dal.Delete(exid, subid, out errorcode);
        }
    }
}
