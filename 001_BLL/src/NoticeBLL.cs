/*
 * Single shared instance that adds, deletes and pages NoticeInfo records by calling the INoticeDAL
 * created by DataAccess.CreateNotice, returning its results unchanged.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
   public class NoticeBLL
    {
       #region singleton pattern
        private NoticeBLL() { }

        private static NoticeBLL instance = null;

        private static readonly INoticeDAL dal = DataAccess.CreateNotice();

        private static object o = new object();

        public static NoticeBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new NoticeBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 

       public bool Add(NoticeInfo noticeInfo, out int errorcode)
       {
           return dal.Add(noticeInfo, out errorcode);
       }

       /// <summary>
       /// Unlike Add, this has no errorcode, so a false return is the only failure signal it passes
       /// on.
       /// </summary>
       public bool Delete(Guid[] noticeId)
       {
           return dal.Delete(noticeId);
       }

       /// <summary>
       /// The data layer sets both the ref list and recordCount; pageIndex and pageSize are not
       /// checked here.
       /// </summary>
       public bool GetPagedNoticeList(ref IList<NoticeInfo> list, int pageIndex, int pageSize, out int recordCount)
       {
           return dal.GetPagedNoticeList(ref list, pageIndex, pageSize, out recordCount);
       }
    }
}
