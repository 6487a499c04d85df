/*
 * Single shared instance that forwards every student operation to the IStuDAL built by
 * DataAccess.CreateStu. These include adding one or many students, updating, lookups by id or
 * code, paged and unpaged searches, class shifts, deletion, and account work such as batch
 * generation, password reset and locking. No method here checks or changes its arguments, so
 * filters, page numbers and arrays reach the data layer exactly as given. Results come back as the
 * bool return plus out counts, errorcode, or ref objects and lists.
 */
using System;
using System.Collections.Generic;
using Entity;
using IDAL;
using DALFactory;

namespace BLL
{
    public class StuBLL
    {
        #region singleton pattern
        private StuBLL() { }
        private static readonly IStuDAL dal = DataAccess.CreateStu();
        private static StuBLL instance = null;
        private static object o = new object();
        public static StuBLL Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new StuBLL();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion 

        public bool Add(StuInfo stuInfo, out int errorcode)
        {
            return dal.Add(stuInfo, out errorcode);
        }

        /// <summary>
        /// affectedRows is reported separately from the bool, so a caller can see how many of the
        /// list's rows the data layer reports as written.
        /// </summary>
        public bool AddBatch(IList<StuInfo> list, out int affectedRows, out int errorcode)
        {
            return dal.AddBatch(list, out affectedRows, out errorcode);
        }

        public bool Update(StuInfo stuInfo, out int errorcode)
        {
            return dal.Update(stuInfo, out errorcode);
        }

        public bool GetStudentById(Guid stid, ref StuInfo stuInfo)
        {
            return dal.GetStudentById(stid, ref stuInfo);
        }

        public bool GetStudentByCode(string stcode, ref StuInfo stuInfo)
        {
            return dal.GetStudentByCode(stcode, ref stuInfo);
        }

        /// <summary>
        /// grade is an int filter and clid a string one; both reach the data layer untouched along
        /// with stcode and stname, so any meaning for empty or sentinel values is set there.
        /// </summary>
        public bool GetPagedStudent(ref IList<StuInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname, int grade, string clid)
        {
            return dal.GetPagedStudent(ref list, pageIndex, pageSize, out recordCount, stcode, stname, grade, clid);
        }

        /// <summary>
        /// Returns AccountInfo rows rather than StuInfo, and adds lockStatus and assignStatus as
        /// extra int filters.
        /// </summary>
        public bool GetPagedStudentAccount(ref IList<AccountInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname, int grade, string clid, int lockStatus, int assignStatus)
        {
            return dal.GetPagedStudentAccount(ref list, pageIndex, pageSize, out recordCount, stcode, stname, grade, clid, lockStatus, assignStatus);
        }

        public bool GetAllStudents(ref IList<StuInfo> list, int grade, string clid)
        {
            return dal.GetAllStudents(ref list, grade, clid);
        }

        /// <summary>
        /// affectCount is the only count reported and there is no errorcode; userCode and remark
        /// are passed along with the move to destinationclid.
        /// </summary>
        public bool ShiftClass(Guid ayid, Guid[] stidArr, Guid destinationclid, string userCode, string remark, out int affectCount)
        {
            return dal.ShiftClass(ayid, stidArr, destinationclid, userCode, remark, out affectCount);
        }

        public bool GetPagedShiftClassStudent(ref IList<ShiftClassInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname)
        {
            return dal.GetPagedShiftClassStudent(ref list, pageIndex, pageSize, out recordCount, stcode, stname);
        }

        public bool Delete(Guid[] stidArr, out int errorcode)
        {
            return dal.Delete(stidArr, out errorcode);
        }

        /// <summary>
        /// 为学生批量生成账户：generatetype 0 为删除后全部重建，其他为只补没有账户的
        /// </summary>
        public bool GenerateBatchAccount(int generatetype, string preaccount, string[] stcodeArr)
        {
            return dal.GenerateBatchAccount(generatetype, preaccount, stcodeArr);
        }

        public bool ResetPassword(string[] usercodeArr)
        {
            return dal.ResetPassword(usercodeArr);
        }

        public bool SetLockStatus(string[] usercodeArr, int lockStatus)
        {
            return dal.SetLockStatus(usercodeArr, lockStatus);
        }
    }
}
