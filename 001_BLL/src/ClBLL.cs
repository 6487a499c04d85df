/*
 * Exposes class-record operations (add or update, edit, delete, and lookups by id, year, exam or
 * code) through one shared object obtained from Instance. Every public method passes its arguments
 * unchanged to the matching call on the static data-access object and returns that call's result,
 * along with the out error code and any ref lists. All rules and failure handling therefore come
 * from the data layer.
 */
using System;
using System.Collections.Generic;
using IDAL;
using DALFactory;
using Entity;

namespace BLL
{
    /// <summary>
    /// 项目请求文件描述: 班级业务逻辑层（BLL）
    /// </summary>
    public class ClBLL
    {
        private static ClBLL instance = null;
        /// <summary>
        /// Created once, when the type is initialized, from the factory and shared by every caller
        /// of the single instance.
        /// </summary>
        private static readonly IClDAL dal = DataAccess.CreateClass();
        private static Object o = new object();
      
        private ClBLL() { }
        public static ClBLL Instance
        {
            get
            {
                // The unlocked check lets callers skip the lock once the object exists; the second
                // check inside the lock stops two threads that both saw null from each building an
                // object.
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new ClBLL();
                        }
                    }
                }
                return instance;
            }
        }

        public bool AddOrUpdate(IList<ClassInfo> list, out int errorcode) 
        {
            return dal.AddOrUpdate(list,out errorcode);
        }

        public string GetClassNameById(Guid clid) 
        {
            return dal.GetClassNameById(clid);
        }

        public bool Edit(Guid ayid, Guid tcid, ClassInfo clInfo, out int errorcode) 
        {
            return dal.Edit(ayid, tcid, clInfo, out errorcode);
        }

        /// <summary>
        /// list is passed by ref, so the data layer may fill or replace the caller's list.
        /// </summary>
        public bool GetList(ref IList<ClassInfo> list, int year, Guid ayid) {
            return dal.GetList(ref list, year, ayid);
        }

        public bool GetListByExid(ExamInfo examInfo, ref IList<ClassInfo> unjoinedList, ref IList<ClassInfo> joinedList, out int errorcode) 
        {
            return dal.GetListByExid(examInfo,ref unjoinedList,ref joinedList,out errorcode);
        }

        /// <summary>
        /// 获得多次考试下共同使用的班级
        /// </summary>
        /// <param name="exidArr">多次考试</param>
        /// <param name="list">共同的班级</param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetListByExids(Guid[] exidArr, ref IList<ClassInfo> list, out int errorcode) 
        {
            return dal.GetListByExids(exidArr,ref list,out errorcode);
        }

        public ClassInfo GetClassByStcode(string stcode, out int errorcode) 
        {
            return dal.GetClassByStcode(stcode, out errorcode);
        }

        public bool GetAllClassByStcode(string stcode, ref IList<ClassInfo> list, out int errorcode) 
        {
            return dal.GetAllClassByStcode(stcode,ref list,out errorcode);
        }

        public bool Delete(Guid[] clidArr, out int errorcode) 
        {
            return dal.Delete(clidArr, out errorcode);
        }
    }
}
