/*
 * Gives one shared instance through which AyInfo records are added, edited, paged, deleted and
 * upgraded. Every method passes its arguments to the static IAyDAL from DataAccess.CreateAy and
 * returns that object's result as is, with no checks of its own. Output comes back as the bool
 * return, through out errorcode or recordCount, through ref lists, or as a returned AyInfo.
 */
using System;
using System.Collections.Generic;
using DALFactory;
using IDAL;
using Entity;

namespace BLL
{
    public class AyBLL
    {
        #region singleton pattern
        private AyBLL() { }

        private static AyBLL instance = null;

        private static readonly IAyDAL dal = DataAccess.CreateAy();

        private static object o = new object();

        public static AyBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new AyBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion



        /// <summary>
        /// isUpgrade is passed on untouched; the data layer decides what it changes.
        /// </summary>
        public bool Add(AyInfo ayInfo, bool isUpgrade, out int errorcode)
        {
            return dal.Add(ayInfo, isUpgrade, out errorcode);
        }

        public bool Edit(AyInfo ayInfo, out int errorcode)
        {
            return dal.Edit(ayInfo, out errorcode);
        }

        /// <summary>
        /// list is a ref parameter, so the data layer may fill the caller's list or hand back a
        /// different one, and it sets recordCount alongside.
        /// </summary>
        public bool GetPagedAyList(ref IList<AyInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            return dal.GetPagedAyList(ref list, pageIndex, pageSize, out recordCount);
        }

        public AyInfo GetCurrentAyinfo()
        {
            return dal.GetCurrentAyinfo();
        }

        public bool DeleteAy(Guid[] ayidArr, out int errorcode)
        {
            return dal.DeleteAy(ayidArr, out errorcode);
        }

        public bool UpgradeAy(Guid referenceAyid,out int errorcode)
        {
            return dal.UpgradeAy(referenceAyid,out errorcode);
        }

        public bool GetNotCurrentAyList(ref IList<AyInfo> list)
        {
            return dal.GetNotCurrentAyList(ref list);
        }
    }
}
