/*
 * Gives one lazily created instance through which teacher records, teacher accounts and several
 * master assignments are managed, with each call forwarded with unchanged arguments to the ITcDAL
 * from DataAccess.CreateTc. The assignment methods come in save and get pairs: school, grade,
 * grade-subject and examination masters. Each pair is scoped by ayid and, for the grade kinds,
 * also by grade and subid. Saving takes a string array; reading fills a typed ref list.
 */
using System;
using System.Collections.Generic;
using Entity;
using DALFactory;
using System.Security.Cryptography;
using IDAL;

namespace BLL
{
    public class TcBLL
    {
       #region singleton pattern
        private TcBLL() { }
        private static readonly ITcDAL dal = DataAccess.CreateTc();
        /// <summary>
        /// readonly keeps this lock object from being reassigned, which would let threads lock
        /// different objects.
        /// </summary>
        private static readonly object o = new object();
        private static TcBLL instance = null;
        public static TcBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new TcBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        #region
        
        public bool Add(TcInfo tcInfo, out int errorcode)
        {
            return dal.Add(tcInfo, out errorcode); 
        }

        /// <summary>
        /// Like StuBLL.AddBatch, this reports affectedRows apart from the bool and errorcode.
        /// </summary>
        public bool AddBatch(IList<TcInfo> list,out int affectedRows, out int errorcode)
        {
            return dal.AddBatch(list,out affectedRows, out errorcode);
        }

        public bool Update(TcInfo tcInfo, out int errorcode)
        {
            return dal.Update(tcInfo, out errorcode);
        }

        public bool GetPagedTeacher(ref IList<TcInfo> list, int pageIndex, int pageSize, out int recordCount, string tccode, string tcname, string edulevel)
        {
            return dal.GetPagedTeacher(ref list, pageIndex, pageSize, out recordCount, tccode, tcname, edulevel); 
        }

        public bool GetPagedTeacherAccount(ref IList<AccountInfo> list, int pageIndex, int pageSize, out int recordCount, string tccode, string tcname, string edulevel, int lockStatus, int assignStatus)
        {
            return dal.GetPagedTeacherAccount(ref list, pageIndex, pageSize, out recordCount, tccode, tcname, edulevel, lockStatus, assignStatus);
        }

        /// <summary>
        /// tcid is a string here, while Delete takes Guid ids.
        /// </summary>
        public bool GetTeacherById(string tcid, ref TcInfo tcInfo)
        {
            return dal.GetTeacherById(tcid, ref tcInfo);
        }

        public bool GetAllTeacher(ref IList<TcInfo> list, string edulevel)
        {
            return dal.GetAllTeacher(ref list, edulevel);
        }

        public bool GetTeacher(ref IList<TcInfo> list, string tccode, string tcname, string edulevel)
        {
            return dal.GetTeacher(ref list, tccode, tcname, edulevel);
        }

        /// <summary>
        /// schoolmasters is a string array for one ayid; the data layer decides what the strings
        /// identify and how earlier settings for that ayid are treated.
        /// </summary>
        public bool SaveSchoolMasterSettings(string[] schoolmasters, Guid ayid, out int errorcode)
        {
            return dal.SaveSchoolMasterSettings(schoolmasters,ayid, out errorcode);
        }

        public bool GetCurrentSchoolMasterList(ref IList<SchoolMasterInfo> list, Guid ayid)
        {
            return dal.GetCurrentSchoolMasterList(ref list, ayid);
        }

        /// <summary>
        /// Adds grade to the ayid scope used for school masters, and the matching getter takes the
        /// same ayid and grade.
        /// </summary>
        public bool SaveGradeMasterSettings(string[] grademasters, Guid ayid, int grade, out int errorcode)
        {
            return dal.SaveGradeMasterSettings(grademasters, ayid, grade, out errorcode);
        }

        public bool GetCurrentGradeMasterList(ref IList<GradeMasterInfo> list, Guid ayid, int grade)
        {
            return dal.GetCurrentGradeMasterList(ref list, ayid, grade);
        }

        /// <summary>
        /// Scoped one step further by subid, so ayid, grade and subid all go to both this save and
        /// its getter.
        /// </summary>
        public bool SaveGradeSubjectMasterSettings(string[] gradesubjectmasters, Guid ayid, int grade, Guid subid, out int errorcode)
        {
            return dal.SaveGradeSubjectMasterSettings(gradesubjectmasters, ayid, grade, subid, out errorcode);
        }

        public bool GetCurrentGradeSubjectMasterList(ref IList<GradeSubjectMasterInfo> list, Guid ayid, int grade, Guid subid)
        {
            return dal.GetCurrentGradeSubjectMasterList(ref list, ayid,grade,subid);
        }

        public bool SaveExaminationMasterSettings(string[] examinationmasters, Guid ayid, out int errorcode)
        {
            return dal.SaveExaminationMasterSettings(examinationmasters, ayid, out errorcode);
        }

        /// <summary>
        /// Examination masters are read back as SchoolMasterInfo rows, the same element type that
        /// GetCurrentSchoolMasterList uses.
        /// </summary>
        public bool GetCurrentExaminationMasterList(ref IList<SchoolMasterInfo> list, Guid ayid)
        {
            return dal.GetCurrentExaminationMasterList(ref list, ayid);
        }

        /// <summary>
        /// Mirrors StuBLL.GenerateBatchAccount: generatetype and preaccount are passed on as is,
        /// here with teacher codes in tccodeArr.
        /// </summary>
        public bool GenerateBatchAccount(int generatetype,string preaccount,string[] tccodeArr)
        {
            return dal.GenerateBatchAccount(generatetype, preaccount, tccodeArr);
        }

        public bool ResetPassword(string[] usercodeArr)
        {
            return dal.ResetPassword(usercodeArr);
        }

        /// <summary>
        /// lockStatus is an int passed through unchanged; this method and ResetPassword both act on
        /// user codes, not Guid ids, and report only a bool.
        /// </summary>
        public bool SetLockStatus(string[] usercodeArr, int lockStatus)
        {
            return dal.SetLockStatus(usercodeArr, lockStatus);
        }

        public bool Delete(Guid[] tcidArr, out int errorcode)
        {
            return dal.Delete(tcidArr, out errorcode);
        }
        #endregion
    }
}
