/*
 * Reads and writes teacher data in SQL Server through SQLHelper. This covers teacher rows in
 * tab_teacher, login accounts in tab_users keyed by the teacher code, and per-academic-year lists
 * of school leaders, exam staff, grade leaders and grade-subject leaders. Most public methods
 * catch exceptions and report failure through a false return and, where present, an error code.
 * Operations that touch several rows open their own connection and run inside one transaction,
 * which is committed only after every step succeeds. Teacher reads go through ReadTeachers, which
 * depends on the column order of selectColumns, while teacher writes share the eight-slot
 * parameter array from CreateParms filled by SetParms. The four leader tables share
 * SaveMasterSettings and GetMasterList, which take a table name and an extra condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace SQLServerDAL
{
    using IDAL;
    using Entity;
    using DBUtility;
    /// <summary>
    /// 教师数据访问接口实现（教师、教师账户、校领导/考务/年级组长/备课组长设置）
    /// </summary>
    public class TcDAL : ITcDAL
    {
        /// <summary>
        /// ReadTeachers reads these columns by position 0 to 7, so the order here must match it.
        /// </summary>
        private const string selectColumns = "a.tcid, a.tccode, a.tcname, a.birthday, a.edulevel, a.remark, a.tcseq, a.status";

        /// <summary>
        /// 添加教师
        /// </summary>
        /// <param name="tcInfo">实体对象</param>
        /// <param name="errorcode">错误信息：1 教工编号已存在，2 插入失败</param>
        /// <returns>添加成功返回True，否则返回False</returns>
        public bool Add(TcInfo tcInfo, out int errorcode)
        {
            // errorcode stays 0 on success.
            errorcode = 0;
            string existsSql = "select count(*) from tab_teacher where tccode=@tccode";
            string sqlStr = @"insert into tab_teacher (tccode, tcname, birthday, edulevel, remark, tcseq, status)
                                values (@tccode, @tcname, @birthday, @edulevel, @remark, @tcseq, @status)";
            // One parameter array serves both the existence check and the insert. Only @tccode
            // matters to the check.
            SqlParameter[] parms = CreateParms();
            SetParms(parms, tcInfo);
            try
            {
                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, existsSql, parms);
                // A matching teacher code stops the insert with error code 1.
                if (Convert.ToInt32(obj) > 0) //存在相同记录
                {
                    errorcode = 1;
                    return false;
                }
                if (SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parms) > 0) //插入成功
                {
                    return true;
                }
                // An insert that affects no row and any exception both report error code 2.
                errorcode = 2;
                return false;
            }
            catch (Exception)
            {
                errorcode = 2;
                return false;
            }
        }

        /// <summary>
        /// 批量添加教师（已存在的教工编号跳过）
        /// </summary>
        /// <param name="list">教师列表</param>
        /// <param name="affectedRows">实际添加的行数</param>
        /// <param name="errorcode">错误信息</param>
        /// <returns>批量添加成功返回True，否则返回False</returns>
        public bool AddBatch(IList<TcInfo> list, out int affectedRows, out int errorcode)
        {
            errorcode = 0;
            affectedRows = 0;
            string existsSql = "select count(*) from tab_teacher where tccode=@tccode";
            string sqlStr = @"insert into tab_teacher (tccode, tcname, birthday, edulevel, remark, tcseq, status)
                                values (@tccode, @tcname, @birthday, @edulevel, @remark, @tcseq, @status)";
            // A single parameter array is refilled for each teacher.
            SqlParameter[] parms = CreateParms();
            SqlTransaction sqlTran = null;
            SqlConnection conn = null;
            try
            {
                int affected_rows = 0;
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                sqlTran = conn.BeginTransaction();
                foreach (TcInfo item in list)
                {
                    SetParms(parms, item);
                    // The check runs in the same transaction as the earlier inserts. A code
                    // repeated within the list is therefore inserted once, and later repeats are
                    // skipped along with codes already in the table.
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, existsSql, parms)) == 0)
                    {
                        SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, sqlStr, parms);
                        // Only inserted rows are counted.
                        affected_rows++;
                    }
                }
                sqlTran.Commit();
                // affectedRows is set only after the commit, so it stays 0 whenever the method
                // returns false.
                affectedRows = affected_rows;
                return true;
            }
            catch (Exception)
            {
                // Any failure rolls back every insert of the batch and reports error code 1.
                errorcode = 1;
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
                return false;
            }
            finally
            {
                // The connection is closed whenever it was opened, whether the batch succeeded or
                // failed.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 更新教师信息（教工编号是账户的用户代码，不修改）
        /// </summary>
        /// <param name="tcInfo">实体对象</param>
        /// <param name="errorcode">错误信息：1 没有该教师，2 出错</param>
        /// <returns>更新成功返回True，否则返回False</returns>
        public bool Update(TcInfo tcInfo, out int errorcode)
        {
            errorcode = 0;
            // The row must match both the id and the teacher code, so a changed code matches
            // nothing and reports error code 1.
            string sqlStr = @"update tab_teacher set tcname=@tcname, birthday=@birthday, edulevel=@edulevel,
                                    remark=@remark, tcseq=@tcseq, status=@status where tcid=@tcid and tccode=@tccode";
            SqlParameter[] parms = CreateParms();
            SetParms(parms, tcInfo);
            // SetParms clears @tcid, so the id has to be set after it.
            parms[7].Value = tcInfo.Tcid;
            try
            {
                if (SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parms) > 0)
                {
                    return true;
                }
                errorcode = 1;
                return false;
            }
            catch (Exception)
            {
                // Exceptions report error code 2, which keeps them apart from a missing row.
                errorcode = 2;
                return false;
            }
        }

        /// <summary>
        /// 获取分页教师
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页显示行数</param>
        /// <param name="recordCount">记录总条数</param>
        /// <param name="tccode">教工编号</param>
        /// <param name="tcname">姓名</param>
        /// <param name="edulevel">教育水平</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetPagedTeacher(ref IList<TcInfo> list, int pageIndex, int pageSize, out int recordCount, string tccode, string tcname, string edulevel)
        {
            recordCount = 0;
            // Row numbers are 1-based. For example, page 3 with a page size of 20 gives rows 41 to
            // 60.
            int startRecordIndex = (pageIndex - 1) * pageSize + 1;
            int endRecordIndex = startRecordIndex + pageSize - 1;
            // The filters are substring matches, and an empty value becomes LIKE '%%'.
            string where = " where a.tccode like '%' + @tccode + '%' and a.tcname like '%' + @tcname + '%' and a.edulevel like '%' + @edulevel + '%'";
            string getRecordCountSql = "select count(a.tcid) from tab_teacher a" + where;
            // The inner query numbers rows in the same order as the outer ORDER BY, so a page
            // holds consecutive rows of the full sorted result.
            string sqlStr = "select " + selectColumns + " from (select a.*, row_number() over(order by a.tcseq, a.tccode ASC) as rownumber from tab_teacher a" + where +
                ") a where rownumber between " + startRecordIndex + " and " + endRecordIndex + " order by a.tcseq, a.tccode ASC";
            try
            {
                // The count query and the page query each get their own parameter set built from
                // the same filters. The count is set before the page read, so a later failure
                // returns false with recordCount already filled.
                recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, getRecordCountSql, FilterParms(tccode, tcname, edulevel)));
                // Rows are appended to the caller's list, which is not cleared first.
                ReadTeachers(list, sqlStr, FilterParms(tccode, tcname, edulevel));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 分页获取教师账号
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页显示行数</param>
        /// <param name="recordCount">记录总条数</param>
        /// <param name="tccode">教工编号</param>
        /// <param name="tcname">姓名</param>
        /// <param name="edulevel">教育水平</param>
        /// <param name="lockStatus">锁定状态</param>
        /// <param name="assignStatus">账户分配状态</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetPagedTeacherAccount(ref IList<AccountInfo> list, int pageIndex, int pageSize, out int recordCount, string tccode, string tcname, string edulevel, int lockStatus, int assignStatus)
        {
            recordCount = 0;
            int startRecordIndex = (pageIndex - 1) * pageSize + 1;
            int endRecordIndex = startRecordIndex + pageSize - 1;
            StringBuilder sbWhere = new StringBuilder(" where a.tccode like '%' + @tccode + '%' and a.tcname like '%' + @tcname + '%' and a.edulevel like '%' + @edulevel + '%'");
            // Status values other than Assigned/UnAssigned or Locked/UnLocked add no condition.
            AssignStatusEnum assignEnum = (AssignStatusEnum)assignStatus;
            if (AssignStatusEnum.Assigned.Equals(assignEnum))
            {
                // A teacher counts as having an account when the left join found a tab_users row.
                sbWhere.Append(" and e.userid is not null ");
            }
            else if (AssignStatusEnum.UnAssigned.Equals(assignEnum))
            {
                sbWhere.Append(" and e.userid is null ");
            }
            LockStatusEnum lockEnum = (LockStatusEnum)lockStatus;
            if (LockStatusEnum.Locked.Equals(lockEnum))
            {
                // islockedout 2 means locked and 1 means unlocked, the same values SetLockStatus
                // writes.
                sbWhere.Append(" and e.islockedout = 2 ");
            }
            else if (LockStatusEnum.UnLocked.Equals(lockEnum))
            {
                sbWhere.Append(" and e.islockedout = 1 ");
            }
            // The left join keeps teachers without an account in the count, matching the page
            // query.
            string getRecordCountSql = "select count(a.tcid) from tab_teacher a left join [tab_users] e on a.tccode=e.usercode" + sbWhere.ToString();
            string sqlStr0 = @"select a.tccode, a.tcname, a.tcseq, e.userid, e.islockedout, e.createdate, e.lastlogindate,
                                row_number() over(order by a.tcseq, a.tccode ASC) as rownumber from tab_teacher a
                                left join [tab_users] e on a.tccode=e.usercode" + sbWhere.ToString();
            // The outer query selects six columns, and the reader below uses them by index in this
            // order.
            string sqlStr1 = "select tccode, tcname, userid, islockedout, createdate, lastlogindate from (" + sqlStr0 + ") t where rownumber between " +
                                startRecordIndex + " and " + endRecordIndex + " order by tcseq, tccode ASC";
            try
            {
                recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, getRecordCountSql, FilterParms(tccode, tcname, edulevel)));
                using (SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr1, FilterParms(tccode, tcname, edulevel)))
                {
                    while (sdr.Read())
                    {
                        AccountInfo accountInfo = new AccountInfo();
                        accountInfo.Userinfo.UserCode = Convert.ToString(sdr[0]);
                        accountInfo.Userinfo.UserName = Convert.ToString(sdr[1]);
                        // A teacher without an account gets an empty UserId, since
                        // Convert.ToString turns DBNull into an empty string.
                        accountInfo.Userinfo.UserId = Convert.ToString(sdr[2]);
                        // Account columns are null for teachers without an account. Each is
                        // assigned only when present, so otherwise the AccountInfo defaults
                        // remain.
                        if (!DBNull.Value.Equals(sdr[3]))
                        {
                            accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(sdr[3]);
                        }
                        if (!DBNull.Value.Equals(sdr[4]))
                        {
                            accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(sdr[4]);
                        }
                        if (!DBNull.Value.Equals(sdr[5]))
                        {
                            accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(sdr[5]);
                        }
                        list.Add(accountInfo);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取教师信息
        /// </summary>
        /// <param name="tcid">教师编号</param>
        /// <param name="tcInfo">教师实体</param>
        /// <returns>成功返回True，出错返回False</returns>
        public bool GetTeacherById(string tcid, ref TcInfo tcInfo)
        {
            string sqlStr = "select " + selectColumns + " from tab_teacher a where a.tcid=@tcid";
            try
            {
                // Guid.Parse sits inside the try, so a malformed id returns false instead of
                // throwing.
                SqlParameter parm = new SqlParameter("@tcid", SqlDbType.UniqueIdentifier) { Value = Guid.Parse(tcid) };
                IList<TcInfo> list = new List<TcInfo>();
                ReadTeachers(list, sqlStr, parm);
                // An unknown id still returns true and leaves tcInfo as the caller passed it, so
                // callers must check tcInfo itself.
                if (list.Count > 0)
                {
                    tcInfo = list[0];
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取某教育水平的所有教师
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="edulevel">教育水平</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetAllTeacher(ref IList<TcInfo> list, string edulevel)
        {
            // Empty code and name filters match any value, so only the education level restricts
            // the result. A null level also matches any value.
            return GetTeacher(ref list, string.Empty, string.Empty, edulevel);
        }

        /// <summary>
        /// 按教工编号、姓名、教育水平查询教师
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="tccode">教工编号</param>
        /// <param name="tcname">姓名</param>
        /// <param name="edulevel">教育水平</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetTeacher(ref IList<TcInfo> list, string tccode, string tcname, string edulevel)
        {
            string sqlStr = "select " + selectColumns + @" from tab_teacher a
                                where a.tccode like '%' + @tccode + '%' and a.tcname like '%' + @tcname + '%' and a.edulevel like '%' + @edulevel + '%'
                                order by a.tcseq, a.tccode ASC";
            try
            {
                ReadTeachers(list, sqlStr, FilterParms(tccode, tcname, edulevel));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存本学年学期的校领导
        /// </summary>
        public bool SaveSchoolMasterSettings(string[] schoolmasters, Guid ayid, out int errorcode)
        {
            // School-level tables get no extra condition, so grade 0 and the empty subject id are
            // passed but not referenced by the statements.
            return SaveMasterSettings("[tab_usersinschoolmaster]", "", schoolmasters, ayid, 0, Guid.Empty, out errorcode);
        }

        /// <summary>
        /// 获取本学年学期的校领导
        /// </summary>
        public bool GetCurrentSchoolMasterList(ref IList<SchoolMasterInfo> list, Guid ayid)
        {
            IList<GradeSubjectMasterInfo> masters = new List<GradeSubjectMasterInfo>();
            // Rows are read as GradeSubjectMasterInfo and copied into the caller's type. Rows read
            // before a failure are still copied while false is returned.
            bool result = GetMasterList("[tab_usersinschoolmaster]", "", masters, ayid, 0, Guid.Empty);
            foreach (GradeSubjectMasterInfo item in masters)
            {
                list.Add(new SchoolMasterInfo { UserCode = item.UserCode, UserName = item.UserName, Ayid = item.Ayid });
            }
            return result;
        }

        /// <summary>
        /// 保存本学年学期某年级的年级组长
        /// </summary>
        public bool SaveGradeMasterSettings(string[] grademasters, Guid ayid, int grade, out int errorcode)
        {
            // The condition has no table alias because it is used in DELETE and INSERT. The read
            // version uses alias a.
            return SaveMasterSettings("[tab_usersingrademaster]", " and grade=@grade", grademasters, ayid, grade, Guid.Empty, out errorcode);
        }

        /// <summary>
        /// 获取本学年学期某年级的年级组长
        /// </summary>
        public bool GetCurrentGradeMasterList(ref IList<GradeMasterInfo> list, Guid ayid, int grade)
        {
            IList<GradeSubjectMasterInfo> masters = new List<GradeSubjectMasterInfo>();
            bool result = GetMasterList("[tab_usersingrademaster]", " and a.grade=@grade", masters, ayid, grade, Guid.Empty);
            foreach (GradeSubjectMasterInfo item in masters)
            {
                // Grade comes from the argument, not from the row.
                list.Add(new GradeMasterInfo { UserCode = item.UserCode, UserName = item.UserName, Ayid = item.Ayid, Grade = grade });
            }
            return result;
        }

        /// <summary>
        /// 保存本学年学期某年级某科目的备课组长
        /// </summary>
        public bool SaveGradeSubjectMasterSettings(string[] gradesubjectmasters, Guid ayid, int grade, Guid subid, out int errorcode)
        {
            return SaveMasterSettings("[tab_usersingradesubjectmaster]", " and grade=@grade and subid=@subid", gradesubjectmasters, ayid, grade, subid, out errorcode);
        }

        /// <summary>
        /// 获取本学年学期某年级某科目的备课组长
        /// </summary>
        public bool GetCurrentGradeSubjectMasterList(ref IList<GradeSubjectMasterInfo> list, Guid ayid, int grade, Guid subid)
        {
            // Grade-subject leaders are read straight into the caller's list, with no copy.
            return GetMasterList("[tab_usersingradesubjectmaster]", " and a.grade=@grade and a.subid=@subid", list, ayid, grade, subid);
        }

        /// <summary>
        /// 保存本学年学期的考务管理人员
        /// </summary>
        public bool SaveExaminationMasterSettings(string[] examinationmasters, Guid ayid, out int errorcode)
        {
            // Exam staff have their own table but the same school-level shape as school leaders.
            return SaveMasterSettings("[tab_usersinexaminationmaster]", "", examinationmasters, ayid, 0, Guid.Empty, out errorcode);
        }

        /// <summary>
        /// 获取本学年学期的考务管理人员
        /// </summary>
        public bool GetCurrentExaminationMasterList(ref IList<SchoolMasterInfo> list, Guid ayid)
        {
            IList<GradeSubjectMasterInfo> masters = new List<GradeSubjectMasterInfo>();
            bool result = GetMasterList("[tab_usersinexaminationmaster]", "", masters, ayid, 0, Guid.Empty);
            foreach (GradeSubjectMasterInfo item in masters)
            {
                list.Add(new SchoolMasterInfo { UserCode = item.UserCode, UserName = item.UserName, Ayid = item.Ayid });
            }
            return result;
        }

        /// <summary>
        /// 为教师批量生成账户
        /// </summary>
        /// <param name="generatetype">生成类型：0 删除所有账户后重新添加，其它 只添加不存在的账户</param>
        /// <param name="preaccount">账号前缀</param>
        /// <param name="tccodeArr">教工编号列表</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GenerateBatchAccount(int generatetype, string preaccount, string[] tccodeArr)
        {
            // Builds numbered parameters @usercode0, @usercode1 and so on for the delete's IN
            // list, one per teacher code.
            StringBuilder sbtccodeArr = new StringBuilder("");
            List<SqlParameter> deleteParms = new List<SqlParameter>();
            foreach (string item in tccodeArr)
            {
                sbtccodeArr.AppendFormat("@usercode{0},", deleteParms.Count);
                deleteParms.Add(new SqlParameter("@usercode" + deleteParms.Count, SqlDbType.VarChar) { Value = item ?? string.Empty });
            }
            // Drops the trailing comma. With an empty array the delete is not run, because of the
            // length check below.
            if (tccodeArr.Length > 0)
            {
                sbtccodeArr.Remove(sbtccodeArr.Length - 1, 1);
            }
            string deleteSql = "delete from [tab_users] where usercode in (" + sbtccodeArr.ToString() + ")";
            string existsSql = "select count(*) from [tab_users] where usercode=@usercode";
            string insertSql = @"insert into [tab_users] 
                                (userid, usercode, password, islockedout, createdate) 
                                values
                                (@userid, @usercode, @password, @islockedout, @createdate)";
            // The five parameters serve both the existence check and the insert. Only @usercode
            // matters to the check.
            SqlParameter[] parms = new SqlParameter[5]{
                new SqlParameter("@userid", SqlDbType.VarChar, 50),
                new SqlParameter("@usercode", SqlDbType.VarChar, 50),
                new SqlParameter("@password", SqlDbType.VarChar, 50),
                new SqlParameter("@islockedout", SqlDbType.Int),
                new SqlParameter("@createdate", SqlDbType.DateTime)
            };
            // Every new account gets the password from the DefaultPassword app setting, starts
            // unlocked, and shares one creation timestamp.
            parms[2].Value = System.Configuration.ConfigurationManager.AppSettings["DefaultPassword"];
            parms[3].Value = (int)LockStatusEnum.UnLocked;
            parms[4].Value = DateTime.Now;

            SqlTransaction sqlTran = null;
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                sqlTran = conn.BeginTransaction();
                // Type 0 first deletes the accounts of the listed codes, so all of them are
                // recreated with the default password. Other types keep existing accounts and add
                // only the missing ones.
                if (generatetype == 0 && tccodeArr.Length > 0)
                {
                    SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, deleteSql, deleteParms.ToArray());
                }
                foreach (string item in tccodeArr)
                {
                    // The user id is the prefix joined to the teacher code. A null prefix adds
                    // nothing.
                    parms[0].Value = (preaccount ?? string.Empty) + item;
                    parms[1].Value = item;
                    //若账户不存在
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, existsSql, parms)) == 0)
                    {
                        SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, insertSql, parms);
                    }
                }
                // The delete and all inserts commit together or, through the catch below, roll
                // back together.
                sqlTran.Commit();
                return true;
            }
            catch (Exception)
            {
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 批量重置教师账户密码为默认密码
        /// </summary>
        /// <param name="usercodeArr">账号列表</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool ResetPassword(string[] usercodeArr)
        {
            List<SqlParameter> parms = new List<SqlParameter>();
            // InList numbers its parameters from the list's current size, so the @password
            // parameter added afterwards cannot clash with them.
            string inList = InList(usercodeArr, parms);
            // A missing DefaultPassword setting writes an empty string.
            parms.Add(new SqlParameter("@password", SqlDbType.VarChar) { Value = System.Configuration.ConfigurationManager.AppSettings["DefaultPassword"] ?? string.Empty });
            string updateSql = "update [tab_users] set password=@password where usercode in (" + inList + ")";
            try
            {
                // Codes without an account are simply not matched by the UPDATE. The method
                // returns true whatever the row count.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, updateSql, parms.ToArray());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 批量设置教师账户锁定状态
        /// </summary>
        /// <param name="usercodeArr">账号列表</param>
        /// <param name="lockStatus">锁定状态：2 锁定，1 未锁定</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool SetLockStatus(string[] usercodeArr, int lockStatus)
        {
            List<SqlParameter> parms = new List<SqlParameter>();
            string inList = InList(usercodeArr, parms);
            // The value is written as given. 2 means locked and 1 means unlocked, as the account
            // filter reads them.
            parms.Add(new SqlParameter("@islockedout", SqlDbType.Int) { Value = lockStatus });
            string updateSql = "update [tab_users] set islockedout=@islockedout where usercode in (" + inList + ")";
            try
            {
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, updateSql, parms.ToArray());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除教师
        /// </summary>
        /// <param name="tcidArr">教师编号数组</param>
        /// <param name="errorcode">错误信息：1 教师已安排班主任或任课，2 出错</param>
        /// <returns>删除成功返回True，否则返回False</returns>
        public bool Delete(Guid[] tcidArr, out int errorcode)
        {
            errorcode = 0;
            string existsSql = "select count(*) from [tab_class.subject.teacher] where tcid=@tcid";
            string deleteSql = "delete from [tab_teacher] where tcid=@tcid";
            SqlParameter[] parms = new SqlParameter[1] {
                 new SqlParameter("@tcid", SqlDbType.UniqueIdentifier)
            };
            SqlConnection conn = null;
            SqlTransaction sqlTran = null;
            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                sqlTran = conn.BeginTransaction();
                // Assignment counts are summed for all ids before any delete. A single assigned
                // teacher therefore cancels the whole batch with error code 1, and nothing is
                // deleted.
                int exists_rows = 0;
                foreach (Guid tcid in tcidArr)
                {
                    parms[0].Value = tcid;
                    exists_rows += Convert.ToInt32(SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, existsSql, parms));
                }
                if (exists_rows > 0)
                {
                    // Nothing has been written yet, so this rollback only ends the transaction.
                    sqlTran.Rollback();
                    errorcode = 1;
                    return false;
                }
                foreach (Guid tcid in tcidArr)
                {
                    parms[0].Value = tcid;
                    SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, deleteSql, parms);
                }
                sqlTran.Commit();
                return true;
            }
            catch (Exception)
            {
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
                // Errors raised during the checks or the deletes report code 2 and undo every
                // delete.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 保存某学年学期（及年级、科目）的管理人员：先删除原有设置，再逐个添加
        /// </summary>
        /// <param name="table">权限表</param>
        /// <param name="where">年级、科目条件</param>
        /// <param name="usercodes">账户代码（教工编号）</param>
        /// <param name="errorcode">错误信息：0 成功，1 出错</param>
        private bool SaveMasterSettings(string table, string where, string[] usercodes, Guid ayid, int grade, Guid subid, out int errorcode)
        {
            errorcode = 0;
            // Every existing row for the year, grade and subject is deleted before inserting, so
            // an empty array clears the setting.
            string deleteSql = "delete from " + table + " where ayid=@ayid" + where;
            // The insert's column list follows the condition: grade and subid are added only when
            // the condition mentions their parameters. Example: " and grade=@grade" gives
            // (usercode, ayid, grade).
            string insertSql = "insert into " + table + " (usercode, ayid" + (where.Contains("@grade") ? ", grade" : "") + (where.Contains("@subid") ? ", subid" : "") +
                ") values (@usercode, @ayid" + (where.Contains("@grade") ? ", @grade" : "") + (where.Contains("@subid") ? ", @subid" : "") + ")";
            // All four parameters go to both statements, even when a statement does not reference
            // them.
            SqlParameter[] parms = new SqlParameter[4]{
                new SqlParameter("@usercode", SqlDbType.VarChar, 50),
                new SqlParameter("@ayid", SqlDbType.UniqueIdentifier) { Value = ayid },
                new SqlParameter("@grade", SqlDbType.Int) { Value = grade },
                new SqlParameter("@subid", SqlDbType.UniqueIdentifier) { Value = subid }
            };
            // @usercode needs a value for the delete, which does not use it.
            parms[0].Value = string.Empty;
            SqlTransaction sqlTran = null;
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                sqlTran = conn.BeginTransaction();
                SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, deleteSql, parms);
                // Distinct keeps a user listed twice from being inserted twice.
                foreach (string usercode in usercodes.Distinct())
                {
                    parms[0].Value = usercode;
                    SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, insertSql, parms);
                }
                sqlTran.Commit();
                return true;
            }
            catch (Exception)
            {
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
                // Any failure, including a null array, also undoes the delete and reports error
                // code 1.
                errorcode = 1;
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 读取某学年学期（及年级、科目）的管理人员，姓名取自教师表
        /// </summary>
        private bool GetMasterList(string table, string where, IList<GradeSubjectMasterInfo> list, Guid ayid, int grade, Guid subid)
        {
            // The left join keeps users with no teacher row, and their name reads as an empty
            // string. Rows sort by teacher sequence, then by code.
            string sqlStr = "select a.usercode, b.tcname from " + table + " a left join [tab_teacher] b on a.usercode=b.tccode where a.ayid=@ayid" + where + " order by b.tcseq, a.usercode";
            SqlParameter[] parms = new SqlParameter[3]{
                new SqlParameter("@ayid", SqlDbType.UniqueIdentifier) { Value = ayid },
                new SqlParameter("@grade", SqlDbType.Int) { Value = grade },
                new SqlParameter("@subid", SqlDbType.UniqueIdentifier) { Value = subid }
            };
            try
            {
                using (SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parms))
                {
                    while (sdr.Read())
                    {
                        GradeSubjectMasterInfo item = new GradeSubjectMasterInfo();
                        item.UserCode = Convert.ToString(sdr[0]);
                        item.UserName = Convert.ToString(sdr[1]);
                        item.Ayid = ayid;
                        // Grade and subject are copied from the arguments, not read from the row.
                        item.Grade = grade;
                        item.Subid = subid;
                        list.Add(item);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 读取教师列表（列顺序同 selectColumns）
        /// </summary>
        private void ReadTeachers(IList<TcInfo> list, string sqlStr, params SqlParameter[] parms)
        {
            // Exceptions are not caught here. Each caller's try block handles them.
            using (SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parms))
            {
                while (sdr.Read())
                {
                    TcInfo tcInfo = new TcInfo();
                    // The id column is converted through its string form into a Guid.
                    tcInfo.Tcid = Guid.Parse(Convert.ToString(sdr[0]));
                    tcInfo.Tccode = Convert.ToString(sdr[1]);
                    tcInfo.Tcname = Convert.ToString(sdr[2]);
                    // Birthday and sequence are nullable and assigned only when present. Status is
                    // converted directly.
                    if (!DBNull.Value.Equals(sdr[3]))
                    {
                        tcInfo.Birthday = Convert.ToDateTime(sdr[3]);
                    }
                    tcInfo.Edulevel = Convert.ToString(sdr[4]);
                    tcInfo.Remark = Convert.ToString(sdr[5]);
                    if (!DBNull.Value.Equals(sdr[6]))
                    {
                        tcInfo.Seq = Convert.ToInt32(sdr[6]);
                    }
                    tcInfo.Status = Convert.ToInt32(sdr[7]);
                    list.Add(tcInfo);
                }
            }
        }

        /// <summary>
        /// 教师表的写入参数：@tccode, @tcname, @birthday, @edulevel, @remark, @tcseq, @status, @tcid
        /// </summary>
        private SqlParameter[] CreateParms()
        {
            // SetParms and Update address these parameters by index, so index 7 must stay @tcid
            // and the order must not change.
            return new SqlParameter[8]{
                new SqlParameter("@tccode", SqlDbType.VarChar, 50),
                new SqlParameter("@tcname", SqlDbType.VarChar, 50),
                new SqlParameter("@birthday", SqlDbType.DateTime),
                new SqlParameter("@edulevel", SqlDbType.VarChar, 50),
                new SqlParameter("@remark", SqlDbType.Text),
                new SqlParameter("@tcseq", SqlDbType.Int),
                new SqlParameter("@status", SqlDbType.Int),
                new SqlParameter("@tcid", SqlDbType.UniqueIdentifier)
            };
        }

        private void SetParms(SqlParameter[] parms, TcInfo tcInfo)
        {
            // Null strings become empty strings, and a missing birthday or sequence becomes
            // database NULL.
            parms[0].Value = tcInfo.Tccode ?? string.Empty;
            parms[1].Value = tcInfo.Tcname ?? string.Empty;
            parms[2].Value = tcInfo.Birthday.HasValue ? (object)tcInfo.Birthday.Value : DBNull.Value;
            parms[3].Value = tcInfo.Edulevel ?? string.Empty;
            parms[4].Value = tcInfo.Remark ?? string.Empty;
            parms[5].Value = tcInfo.Seq.HasValue ? (object)tcInfo.Seq.Value : DBNull.Value;
            parms[6].Value = tcInfo.Status;
            // @tcid is cleared every time, so a caller that needs it, such as Update, sets it
            // afterwards.
            parms[7].Value = DBNull.Value;
        }

        /// <summary>
        /// 查询条件参数（空值按空串，即不过滤）
        /// </summary>
        private SqlParameter[] FilterParms(string tccode, string tcname, string edulevel)
        {
            // The name is NVarChar, while the code and education level are VarChar.
            return new SqlParameter[3]{
                new SqlParameter("@tccode", SqlDbType.VarChar) { Value = tccode ?? string.Empty },
                new SqlParameter("@tcname", SqlDbType.NVarChar) { Value = tcname ?? string.Empty },
                new SqlParameter("@edulevel", SqlDbType.VarChar) { Value = edulevel ?? string.Empty }
            };
        }

        /// <summary>
        /// 生成 in (@usercode0, @usercode1 ...) 的参数列表
        /// </summary>
        private string InList(string[] usercodeArr, List<SqlParameter> parms)
        {
            StringBuilder sb = new StringBuilder("");
            foreach (string item in usercodeArr)
            {
                // Names continue from the list's current size, so they stay unique even if the
                // list already holds parameters. Example: three codes added to an empty list give
                // "@usercode0,@usercode1,@usercode2".
                sb.AppendFormat("@usercode{0},", parms.Count);
                parms.Add(new SqlParameter("@usercode" + parms.Count, SqlDbType.VarChar) { Value = item ?? string.Empty });
            }
            // Only the trailing comma is removed. An empty array gives an empty string.
            if (usercodeArr.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }
    }
}
