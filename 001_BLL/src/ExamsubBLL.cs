/*
 * Routes ExamsubInfo work to the IExamsubDAL built by DataAccess.CreateExamsub: adding rows three
 * ways, three AddOrUpdate methods that exchange a ref path, and lookups by exid or by exid and
 * subid. The class holds no state besides that shared object and its own single instance. Every
 * result, errorcode and ref value is therefore whatever the data layer sets.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class ExamsubBLL
    {
        #region singleton pattern
        private ExamsubBLL() { }
        private static ExamsubBLL instance = null;
        private static readonly IExamsubDAL dal = DataAccess.CreateExamsub();
        private static object o = new object();
        public static ExamsubBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new ExamsubBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        public bool Add(ExamsubInfo examsubInfo, out int errorcode)
        {
            return dal.Add(examsubInfo, out errorcode);
        }

        public bool AddBatchLine(ExamsubInfo examsubInfo, out int errorcode)
        {
            return dal.AddBatchLine(examsubInfo,out errorcode);
        }

        /// <summary>
        /// path is passed by ref, so the data layer can read the caller's value and write a
        /// different one back; the same holds for the two methods below.
        /// </summary>
        public bool AddOrUpdateExampaper(ExamsubInfo examsubInfo,ref string path)
        {
            return dal.AddOrUpdateExampaper(examsubInfo, ref path);
        }

        public bool AddOrUpdateTwowaytable(ExamsubInfo examsubInfo, ref string path)
        {
            return dal.AddOrUpdateTwowaytable(examsubInfo, ref path);
        }

        public bool AddOrUpdateOtherfiles(ExamsubInfo examsubInfo, ref string path)
        {
            return dal.AddOrUpdateOtherfiles(examsubInfo, ref path);
        }

        public bool GetExamsubByExid(ref IList<ExamsubInfo> list, Guid exid, out int errorcode)
        {
            return dal.GetExamsubByExid(ref list, exid, out errorcode);
        }

        public bool AddSimple(ExamsubInfo examsubInfo, out int errorcode)
        {
            return dal.AddSimple(examsubInfo, out errorcode);
        }

        /// <summary>
        /// The lookup uses the exid and subid pair rather than a single id, and fills examsubInfo
        /// by ref.
        /// </summary>
        public bool GetExamsubInfoByEsid(ref ExamsubInfo examsubInfo, Guid exid, Guid subid, out int errorcode)
        {
            return dal.GetExamsubInfoByEsid(ref examsubInfo, exid, subid, out errorcode);
        }
    }
}
