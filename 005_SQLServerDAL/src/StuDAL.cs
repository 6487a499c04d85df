/*
 * Reads and writes student rows in tab_student, and the login accounts in tab_users that are tied
 * to them by student code, through the SQLHelper wrappers, as the IStuDAL implementation. Most
 * methods build SQL text with bound parameters, run it on the connectionStringToExamAnalysis
 * connection and report the outcome as a bool, sometimes with an errorcode or count out parameter.
 * Add lets SQLHelper exceptions reach the caller, while the other methods catch them and return
 * false. AddBatch, account generation and ShiftClass run every statement of a batch on one
 * connection and one transaction, commit after the loop and roll back in the catch. The paged
 * readers run a count query first and then a row_number() query with the same filters to fetch one
 * page.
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
    /// 学生数据访问接口实现
    /// </summary>
    public class StuDAL : IStuDAL
    {
        /// <summary>
        /// 添加学生
        /// </summary>
        /// <param name="stuInfo">实体对象</param>
        /// <param name="errorcode">错误信息</param>
        /// <returns>添加成功返回True，否则返回False</returns>
        public bool Add(StuInfo stuInfo, out int errorcode)
        {
            // errorcode values are 0 for success, 1 when a student with the same stcode already
            // exists, and 2 when the insert reports no affected rows. Exceptions thrown by
            // SQLHelper are not caught here and reach the caller.
            errorcode = 0;
            string existsSql = "select count(*) from tab_student where stcode=@stcode";
            string sqlStr = @"insert into tab_student (stcode, stname, startyear, grade, clid, sex, birthday, tel, addr, status, remark, seq)
                                values (@stcode, @stname, @startyear, @grade, @clid, @sex, @birthday, @tel, @addr, @status, @remark, @seq)";
            // The array order does not follow the column order in the SQL. Values are assigned by
            // index below, so each parms[i] must stay matched to the name at that position; for
            // example, index 2 is @clid and index 10 is @grade. The same array goes to both the
            // count query and the insert, and the count query references only @stcode.
            SqlParameter[] parms = new SqlParameter[12]{
                new SqlParameter("@stcode", SqlDbType.VarChar, 50),
                new SqlParameter("@stname", SqlDbType.VarChar, 50),
                new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@sex", SqlDbType.VarChar, 50),
                new SqlParameter("@birthday", SqlDbType.DateTime),
                new SqlParameter("@tel", SqlDbType.VarChar, 50),
                new SqlParameter("@addr", SqlDbType.VarChar, 255),
                new SqlParameter("@status", SqlDbType.Int),
                new SqlParameter("@remark", SqlDbType.Text),
                new SqlParameter("@seq", SqlDbType.Int),
                new SqlParameter("@grade", SqlDbType.Int),
                new SqlParameter("@startyear", SqlDbType.Int)
            };
            parms[0].Value = stuInfo.Stcode;
            parms[1].Value = stuInfo.Stname;
            // Clinfo must be non-null, because its Clid becomes the student's class key.
            parms[2].Value = stuInfo.Clinfo.Clid;
            parms[3].Value = stuInfo.Sex;
            // A null Birthday is sent as SQL NULL through Convert.DBNull; otherwise the boxed
            // value is bound. Seq is handled the same way below.
            parms[4].Value = (stuInfo.Birthday != null) ? (object)stuInfo.Birthday : Convert.DBNull;
            parms[5].Value = stuInfo.Tel;
            parms[6].Value = stuInfo.Addr;
            parms[7].Value = stuInfo.Status;
            parms[8].Value = stuInfo.Remark;
            parms[9].Value = (stuInfo.Seq != null) ? (object)stuInfo.Seq : Convert.DBNull;
            parms[10].Value = stuInfo.Grade;
            parms[11].Value = stuInfo.Startyear;

            // Duplicates are detected by student code only. A count above zero means some row
            // already uses this stcode, and the method returns errorcode 1 without inserting.
            object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, existsSql, parms);
            int rows_count = Convert.ToInt32(obj);
            if (rows_count > 0) //存在相同记录
            {
                errorcode = 1;
                return false;
            }
            else //不存在相同记录
            {
                // ExecuteNonQuery's return value is taken as the number of inserted rows, and 0 is
                // mapped to errorcode 2.
                rows_count = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parms);
                if (rows_count > 0) //插入成功
                {
                    return true;
                }
                else //插入失败
                {
                    errorcode = 2;
                    return false;
                }
            }
        }

        /// <summary>
        /// 批量添加学生
        /// </summary>
        /// <param name="list">学生列表</param>
        /// <param name="affectedRows">受影响行数</param>
        /// <param name="errorcode">错误信息</param>
        /// <returns>批量添加成功返回True，否则返回False</returns>
        public bool AddBatch(IList<StuInfo> list, out int affectedRows, out int errorcode)
        {
            // errorcode stays 0 on success. It becomes 1 when any exception is caught;
            // affectedRows is then 0 and the transaction is rolled back, so no item of the list is
            // stored.
            errorcode = 0;
            string existsSql = "select count(*) from tab_student where stcode=@stcode";
            string sqlStr = @"insert into tab_student (stcode, stname, startyear, grade, clid, sex, birthday, tel, addr, status, remark, seq)
                                values (@stcode, @stname, @startyear, @grade, @clid, @sex, @birthday, @tel, @addr, @status, @remark, @seq)";
            // Same index-to-name layout as in Add. One array serves every item, and its values are
            // overwritten on each iteration.
            SqlParameter[] parms = new SqlParameter[12]{
                new SqlParameter("@stcode", SqlDbType.VarChar, 50),
                new SqlParameter("@stname", SqlDbType.VarChar, 50),
                new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@sex", SqlDbType.VarChar, 50),
                new SqlParameter("@birthday", SqlDbType.DateTime),
                new SqlParameter("@tel", SqlDbType.VarChar, 50),
                new SqlParameter("@addr", SqlDbType.VarChar, 255),
                new SqlParameter("@status", SqlDbType.Int),
                new SqlParameter("@remark", SqlDbType.Text),
                new SqlParameter("@seq", SqlDbType.Int),
                new SqlParameter("@grade", SqlDbType.Int),
                new SqlParameter("@startyear", SqlDbType.Int)
            };
            // Declared outside the try so the catch and finally blocks can reach them. They stay
            // null if the constructor or Open throws first, which the null checks below rely on.
            SqlTransaction sqlTran = null;
            SqlConnection conn = null;
            try
            {
                int affected_rows = 0;
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                // Every check and insert in the loop runs on sqlTran, so each existence query also
                // sees rows inserted earlier in the same loop.
                sqlTran = conn.BeginTransaction();
                object obj = null;
                int rows_count = 0;
                // A null list throws here and takes the catch path, giving false and errorcode 1.
                foreach (var item in list)
                {
                    parms[0].Value = item.Stcode;
                    parms[1].Value = item.Stname;
                    // Each item needs a non-null Clinfo. A null one raises an exception that
                    // aborts the batch and rolls back every insert made so far.
                    parms[2].Value = item.Clinfo.Clid;
                    parms[3].Value = item.Sex;
                    parms[4].Value = (item.Birthday != null) ? (object)item.Birthday : Convert.DBNull;
                    parms[5].Value = item.Tel;
                    parms[6].Value = item.Addr;
                    parms[7].Value = item.Status;
                    // Batch imports always store an empty remark, whatever item.Remark holds.
                    parms[8].Value = "";
                    parms[9].Value = (item.Seq != null) ? (object)item.Seq : Convert.DBNull;
                    parms[10].Value = item.Grade;
                    parms[11].Value = item.Startyear;
                    // Items whose stcode already exists, either in the table or earlier in this
                    // same list, are skipped instead of failing the batch. For example, five items
                    // where one code is already stored and another appears twice in the list give
                    // affectedRows 3.
                    obj = SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, existsSql, parms);
                    rows_count = Convert.ToInt32(obj);
                    if (rows_count == 0)
                    {
                        // The counter rises before the insert runs. If that insert throws, the
                        // catch resets affectedRows to 0 anyway.
                        affected_rows++;
                        SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, sqlStr, parms);
                    }
                }
                // Inserts become visible to other connections only here, after every item has been
                // processed.
                sqlTran.Commit();
                affectedRows = affected_rows;
                return true;
            }
            catch (Exception ex)
            {
                errorcode = 1;
                affectedRows = 0;
                // Rollback is attempted only when BeginTransaction succeeded; if Open or
                // BeginTransaction threw, there is no transaction to undo.
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
                return false;
            }
            finally
            {
                // The connection is closed on both the success and the failure path.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 更新学生信息
        /// </summary>
        /// <param name="stuInfo">实体对象</param>
        /// <param name="errorcode">错误信息</param>
        /// <returns>更新成功返回True，否则返回False</returns>
        public bool Update(StuInfo stuInfo, out int errorcode)
        {
            // errorcode values are 0 for success, 1 when no row matched both stid and stcode, and
            // 2 when an exception was caught.
            errorcode = 0;
            // The WHERE clause requires both stid and stcode to match, so this method cannot
            // change a student's code. clid and grade are not in the SET list, so class and grade
            // keep their stored values; ShiftClass is the method here that writes clid.
            string sqlStr = @"update tab_Student set stname=@stname, sex=@sex,
                                    birthday=@birthday,
                                    tel=@tel, addr=@addr, status=@status,
                                    remark=@remark, seq=@seq, startyear=@startyear where stid=@stid and stcode=@stcode";

            // The layout differs from Add: @status is index 5 and @addr index 6. The assignments
            // below follow this array, not Add's.
            SqlParameter[] parms = new SqlParameter[12]{
                new SqlParameter("@stcode", SqlDbType.VarChar, 50),
                new SqlParameter("@stname", SqlDbType.VarChar, 50),
                new SqlParameter("@sex", SqlDbType.VarChar, 50),
                new SqlParameter("@birthday", SqlDbType.DateTime),
                new SqlParameter("@tel", SqlDbType.VarChar, 50),
                new SqlParameter("@status", SqlDbType.Int),
                new SqlParameter("@addr", SqlDbType.VarChar, 255),
                new SqlParameter("@remark", SqlDbType.Text),
                new SqlParameter("@seq", SqlDbType.Int),
                new SqlParameter("@stid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@startyear", SqlDbType.Int)
            };
            try
            {
                parms[0].Value = stuInfo.Stcode;
                parms[1].Value = stuInfo.Stname;
                parms[2].Value = stuInfo.Sex;
                parms[3].Value = (stuInfo.Birthday != null) ? (object)stuInfo.Birthday : Convert.DBNull;
                parms[4].Value = stuInfo.Tel;
                parms[5].Value = stuInfo.Status;
                parms[6].Value = stuInfo.Addr;
                parms[7].Value = stuInfo.Remark;
                parms[8].Value = (stuInfo.Seq != null) ? (object)stuInfo.Seq : Convert.DBNull;
                parms[9].Value = stuInfo.Stid;
                // A null Clinfo throws here, and the exception is caught and reported as errorcode
                // 2.
                parms[10].Value = stuInfo.Clinfo.Clid;
                parms[11].Value = stuInfo.Startyear;
                // Zero affected rows means no student has this stid and stcode pair.
                int rows_count = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parms);
                if (rows_count > 0)
                {
                    return true;
                }
                else
                {
                    errorcode = 1;
                    return false;
                }
            }
            catch (Exception)
            {
                errorcode = 2;
                return false;
            }
        }

        /// <summary>
        /// 删除学生
        /// </summary>
        /// <param name="stidArr">学生编号数组</param>
        /// <param name="errorcode">错误信息</param>
        /// <returns>删除成功返回True，否则返回False</returns>
        public bool Delete(Guid[] stidArr, out int errorcode)
        {
            // errorcode values are 0 for success, 1 when at least one listed student still has
            // rows in [tab_exam.student] and nothing is deleted, and 2 when an exception occurred.
            errorcode = 0;
            string existsSql = "select count(*) from [tab_exam.student] where stid=@stid";
            string deleteSql = "delete from [tab_student] where stid=@stid";
            SqlParameter[] parms = new SqlParameter[1] {
                 new SqlParameter("@stid", SqlDbType.UniqueIdentifier)
            };
            SqlConnection conn = null;
            SqlTransaction sqlTran = null;
            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                sqlTran = conn.BeginTransaction();
                int exists_rows = 0;
                // The first pass adds up references for all ids before anything is deleted, so one
                // referenced student blocks deletion of every id in the array. For example, ids A,
                // B and C with 0, 2 and 0 exam rows give exists_rows 2 and errorcode 1.
                foreach (Guid stid in stidArr)
                {
                    parms[0].Value = stid;
                    exists_rows += Convert.ToInt32(SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, existsSql, parms));
                }
                // This early return skips Commit; the finally block still closes the connection.
                if (exists_rows > 0)
                {
                    errorcode = 1;
                    return false;
                }

                // An id with no matching student deletes zero rows and raises no error.
                foreach (Guid stid in stidArr)
                {
                    parms[0].Value = stid;
                    SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, deleteSql, parms);
                }
                // Deletes become permanent only here, after every id has gone through the same
                // transaction.
                sqlTran.Commit();
                errorcode = 0;
                return true;
            }
            catch (Exception ex)
            {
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
        /// 获取学生信息
        /// </summary>
        /// <param name="stid">学生编号</param>
        /// <param name="stuInfo">学生实体</param>
        /// <returns>成功返回True，出错返回False</returns>
        public bool GetStudentById(Guid stid, ref StuInfo stuInfo)
        {
            // Column positions in this select drive the reader indexes below: 0 is stid, 1 to 12
            // are the student fields in the listed order, 13 is the class year, 14 clname, 15
            // ctname and 16 major. The left joins return the student even without a matching class
            // or class type, with NULL in the joined columns.
            string sqlStr = @"select a.stid, a.stcode, a.stname, a.grade, a.clid, a.sex, a.birthday, 
                                a.tel, a.addr, a.status, 
                                a.remark, a.seq, a.startyear, c.year, c.clname, d.ctname, c.major from tab_Student a 
                                left join tab_class c on c.clid = a.clid
                                left join tab_classtype d on d.ctid = c.ctid where a.stid=@stid";
            SqlParameter parm = new SqlParameter("@stid", SqlDbType.UniqueIdentifier);
            parm.Value = stid;
            // The reader is obtained before the try block, so an exception from ExecuteReader
            // itself reaches the caller instead of becoming false.
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parm);
            try
            {
                // Only the first row is mapped. When no student has this id, the method still
                // returns true and leaves stuInfo as it was passed, so the return value alone does
                // not tell found from not found.
                if (sdr.Read())
                {
                    // stid is read through its string form and Guid.Parse; clid at index 4 is read
                    // the same way further down.
                    stuInfo.Stid = Guid.Parse(Convert.ToString(sdr[0]));
                    // GetString and GetInt32 throw on a NULL column, and Convert.ToInt32 throws on
                    // DBNull. A NULL in any of these columns therefore ends in the catch with
                    // false and a partly filled stuInfo. Only index 14 uses Convert.ToString,
                    // which turns NULL into an empty string.
                    stuInfo.Stcode = sdr.GetString(1);
                    stuInfo.Stname = sdr.GetString(2);
                    stuInfo.Grade = Convert.ToInt32(sdr[3]);
                    stuInfo.Startyear = Convert.ToInt32(sdr[12]);
                    // stuInfo.Clinfo and stuInfo.Clinfo.Ctinfo must already be non-null objects,
                    // because only their properties are assigned. The ref parameter itself is
                    // never replaced.
                    stuInfo.Clinfo.Year = Convert.ToInt32(sdr[13]);
                    stuInfo.Sex = sdr.GetString(5);
                    stuInfo.Tel = sdr.GetString(7);
                    stuInfo.Addr = sdr.GetString(8);
                    stuInfo.Status = sdr.GetInt32(9);
                    stuInfo.Remark = sdr.GetString(10);
                    stuInfo.Clinfo.Clname = Convert.ToString(sdr[14]);
                    stuInfo.Clinfo.Major = sdr.GetString(16);
                    stuInfo.Clinfo.Ctinfo.Ctname = sdr.GetString(15);
                    stuInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(sdr[4]));
                    // Birthday and Seq are the only columns tested for DBNull. When they are NULL,
                    // the properties keep whatever value stuInfo already held.
                    if (!DBNull.Value.Equals(sdr[6]))
                    {
                        stuInfo.Birthday = sdr.GetDateTime(6);
                    }
                    if (!DBNull.Value.Equals(sdr[11]))
                    {
                        stuInfo.Seq = sdr.GetInt32(11);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                // Closing the reader runs on every path, including the catch that returns false.
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// 获取学生信息
        /// </summary>
        /// <param name="stcode">学生编号</param>
        /// <param name="stuInfo">学生实体</param>
        /// <returns>成功返回True，出错返回False</returns>
        public bool GetStudentByCode(string stcode, ref StuInfo stuInfo)
        {
            string sqlStr = @"select a.stid, a.stcode, a.stname, a.grade, a.clid, a.sex, a.birthday, 
                                a.tel, a.addr, a.status, 
                                a.remark, a.seq, a.startyear, c.year, c.clname, d.ctname, c.major from tab_Student a 
                                left join tab_class c on c.clid = a.clid
                                left join tab_classtype d on d.ctid = c.ctid where a.stcode=@stcode";
            // Same query and mapping as GetStudentById, filtered on stcode instead of stid. The
            // parameter is declared without a size, so its length comes from the bound value.
            SqlParameter parm = new SqlParameter("@stcode", SqlDbType.VarChar);
            parm.Value = stcode;
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parm);
            try
            {
                // Only the first returned row is mapped. With no match the result is still true,
                // and stuInfo is left unchanged.
                if (sdr.Read())
                {
                    // The NULL rules are the same as in GetStudentById: GetString, GetInt32 and
                    // Convert.ToInt32 columns must be non-NULL, or the method returns false with
                    // stuInfo partly filled.
                    stuInfo.Stid = Guid.Parse(Convert.ToString(sdr[0]));
                    stuInfo.Stcode = sdr.GetString(1);
                    stuInfo.Stname = sdr.GetString(2);
                    stuInfo.Grade = Convert.ToInt32(sdr[3]);
                    stuInfo.Startyear = Convert.ToInt32(sdr[12]);
                    stuInfo.Clinfo.Year = Convert.ToInt32(sdr[13]);
                    stuInfo.Sex = sdr.GetString(5);
                    stuInfo.Tel = sdr.GetString(7);
                    stuInfo.Addr = sdr.GetString(8);
                    stuInfo.Status = sdr.GetInt32(9);
                    stuInfo.Remark = sdr.GetString(10);
                    stuInfo.Clinfo.Clname = Convert.ToString(sdr[14]);
                    stuInfo.Clinfo.Major = sdr.GetString(16);
                    stuInfo.Clinfo.Ctinfo.Ctname = sdr.GetString(15);
                    stuInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(sdr[4]));
                    if (!DBNull.Value.Equals(sdr[6]))
                    {
                        stuInfo.Birthday = sdr.GetDateTime(6);
                    }
                    if (!DBNull.Value.Equals(sdr[11]))
                    {
                        stuInfo.Seq = sdr.GetInt32(11);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// 获取分页学生
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页显示行数</param>
        /// <param name="recordCount">记录总条数</param>
        /// <param name="stcode">学号</param>
        /// <param name="stname">姓名</param>
        /// <param name="grade">年级</param>
        /// <param name="clid">班级编号</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetPagedStudent(ref IList<StuInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname, int grade, string clid)
        {
            // pageIndex is 1-based and the bounds are inclusive row numbers. For pageIndex 3 and
            // pageSize 20 this gives rows 41 to 60. A pageIndex of 0 or below puts the range at or
            // below zero, so the page comes back empty.
            int startRecordIndex = (pageIndex - 1) * pageSize + 1;
            int endRecordIndex = startRecordIndex + pageSize - 1;
            // Each text filter is wrapped in % wildcards, so an empty value matches any non-null
            // column and other input matches as a substring. grade is an int concatenated into the
            // pattern, so it also matches as digits inside the stored value: grade 1 matches
            // stored grades 1, 10, 11 and 21.
            string getRecordCountSql = @"select count(stcode) from tab_Student 
                                        where stcode like '%' + @stcode + '%' and stname like '%' + @stname + '%' and grade like '%"+grade+"%' and clid like '%' + @clid + '%'";
            // Null filters become empty strings, so the concatenated pattern is '%%' rather than
            // NULL, which would match no rows.
            SqlParameter[] countParms = new SqlParameter[3]{
                new SqlParameter("@stcode", SqlDbType.VarChar) { Value = stcode ?? string.Empty },
                new SqlParameter("@stname", SqlDbType.NVarChar) { Value = stname ?? string.Empty },
                new SqlParameter("@clid", SqlDbType.VarChar) { Value = clid ?? string.Empty }
            };
            // recordCount covers every matching student, not just the page. It is computed from
            // tab_Student alone before the page query runs.
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, getRecordCountSql, countParms));

            // row_number() numbers every filtered row by seq and then stcode. In SQL Server, NULL
            // seq values sort first in ascending order, so students without a sequence come first.
            string sqlStr0 = @"select a.stid, a.stcode, a.stname, a.grade, a.clid, a.sex, a.birthday, 
                                a.tel, a.addr, a.status, 
                                a.remark, a.seq, a.startyear, c.year, c.clname, d.ctname, c.major, 
                                row_number() over(order by a.seq, a.stcode ASC) as rownumber from tab_Student a 
                                left join tab_class c on c.clid = a.clid
                                left join tab_classtype d on d.ctid = c.ctid
                                where a.stcode like '%' + @stcode + '%' and a.stname like '%' + @stname + '%' and a.grade like '%"+grade+"%' and a.clid like '%' + @clid + '%'";
            // The outer query keeps only rows whose number falls inside the inclusive range. It
            // sorts again by the same keys because the derived table alone gives no output order.
            string sqlStr1 = @"select stid, stcode, stname, grade, clid, sex, birthday, 
                                tel, addr, status, 
                                remark, seq, startyear, year, clname, ctname, major from (" + sqlStr0 + ") t where rownumber between " +
                                             startRecordIndex + " and " + endRecordIndex + " order by seq, stcode ASC";
            SqlParameter[] listParms = new SqlParameter[3]{
                new SqlParameter("@stcode", SqlDbType.VarChar) { Value = stcode ?? string.Empty },
                new SqlParameter("@stname", SqlDbType.NVarChar) { Value = stname ?? string.Empty },
                new SqlParameter("@clid", SqlDbType.VarChar) { Value = clid ?? string.Empty }
            };
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr1, listParms);
            try
            {
                // Rows are appended to the caller's list, which must already exist. Existing
                // entries are kept, so a reused list collects entries from several pages.
                while (sdr.Read())
                {
                    StuInfo stuInfo = new StuInfo();
                    stuInfo.Stid = Guid.Parse(Convert.ToString(sdr[0]));
                    stuInfo.Stcode = sdr.GetString(1);
                    stuInfo.Stname = sdr.GetString(2);
                    stuInfo.Grade = Convert.ToInt32(sdr[3]);
                    stuInfo.Startyear = Convert.ToInt32(sdr[12]);
                    stuInfo.Clinfo.Year = Convert.ToInt32(sdr[13]);
                    // Unlike the single-student readers, Sex, Tel, Addr and Remark use
                    // Convert.ToString here, so NULLs become empty strings. Major and Ctname still
                    // use GetString and make the whole call return false when NULL.
                    stuInfo.Sex = Convert.ToString(sdr[5]);
                    stuInfo.Tel = Convert.ToString(sdr[7]);
                    stuInfo.Addr = Convert.ToString(sdr[8]);
                    stuInfo.Status = Convert.ToInt32(sdr[9]);
                    stuInfo.Remark = Convert.ToString(sdr[10]);
                    stuInfo.Clinfo.Clname = Convert.ToString(sdr[14]);
                    stuInfo.Clinfo.Major = sdr.GetString(16);
                    stuInfo.Clinfo.Ctinfo.Ctname = sdr.GetString(15);
                    stuInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(sdr[4]));
                    if (!DBNull.Value.Equals(sdr[6]))
                    {
                        stuInfo.Birthday = sdr.GetDateTime(6);
                    }
                    if (!DBNull.Value.Equals(sdr[11]))
                    {
                        stuInfo.Seq = sdr.GetInt32(11);
                    }
                    list.Add(stuInfo);
                }
                // If a row fails midway, entries added before it remain in the list while the
                // method returns false.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// 分页获取学生账号
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">每页显示行数</param>
        /// <param name="recordCount">记录总条数</param>
        /// <param name="stcode">学号</param>
        /// <param name="stname">姓名</param>
        /// <param name="grade">年级</param>
        /// <param name="clid">班级编号</param>
        /// <param name="lockStatus">锁定状态</param>
        /// <param name="assignStatus">账户分配状态</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetPagedStudentAccount(ref IList<AccountInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname,
            int grade, string clid, int lockStatus, int assignStatus)
        {
            // Same inclusive, 1-based page bounds as GetPagedStudent.
            int startRecordIndex = (pageIndex - 1) * pageSize + 1;
            int endRecordIndex = startRecordIndex + pageSize - 1;
            // Accounts are matched to students by stcode = usercode through a left join, so a
            // student without an account still counts, with NULL account columns.
            string getRecordCountSql = @"select count(a.stcode) from tab_Student a 
                                        left join [tab_users] e on a.stcode=e.usercode 
                                        where a.stcode like '%' + @stcode + '%' and a.stname like '%' + @stname + '%' and a.grade like '%" + grade +
                                        "%' and a.clid like '%' + @clid + '%'";
            // sbWhere holds the optional account filters. It is appended to both the count query
            // and the page query, so recordCount and the paged rows use the same conditions.
            StringBuilder sbWhere = new StringBuilder(string.Empty);
            // The integer codes are cast to the enums without range checks. A value that is
            // neither Assigned nor UnAssigned adds no assignment filter.
            AssignStatusEnum assignEnum = (AssignStatusEnum)assignStatus;
            // Assigned keeps students that have a matching tab_users row (userid not null), and
            // UnAssigned keeps only those without one.
            if (AssignStatusEnum.Assigned.Equals(assignEnum))
            {
                sbWhere.Append(" and e.userid is not null ");
            }
            else if (AssignStatusEnum.UnAssigned.Equals(assignEnum))
            {
                sbWhere.Append(" and e.userid is null ");
            }
            // Only UnLocked and Locked add a filter, matching islockedout 1 and 2 respectively.
            // Any other lockStatus lists students regardless of lock state.
            LockStatusEnum lockEnum = (LockStatusEnum)lockStatus;
            if (LockStatusEnum.UnLocked.Equals(lockEnum))
            {
                sbWhere.Append(" and e.islockedout = 1 ");
            }
            else if (LockStatusEnum.Locked.Equals(lockEnum))
            {
                sbWhere.Append(" and e.islockedout = 2 ");
            }
            getRecordCountSql += sbWhere.ToString();
            SqlParameter[] countParms = new SqlParameter[3]{
                new SqlParameter("@stcode", SqlDbType.VarChar) { Value = stcode ?? string.Empty },
                new SqlParameter("@stname", SqlDbType.NVarChar) { Value = stname ?? string.Empty },
                new SqlParameter("@clid", SqlDbType.VarChar) { Value = clid ?? string.Empty }
            };
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, getRecordCountSql, countParms));
            // The page query adds the joined account columns userid, islockedout, createdate and
            // lastlogindate, and numbers rows by seq and stcode as GetPagedStudent does.
            string sqlStr0 = @"select a.stid, a.stcode, a.stname, a.grade, a.clid, a.sex, a.birthday, 
                                a.tel, a.addr, a.status, 
                                a.remark, a.seq, a.startyear, c.year, c.clname, d.ctname, c.major,
                                e.userid, e.islockedout, e.createdate, e.lastlogindate, 
                                row_number() over(order by a.seq, a.stcode ASC) as rownumber from tab_Student a 
                                left join tab_class c on c.clid = a.clid
                                left join tab_classtype d on d.ctid = c.ctid
                                left join [tab_users] e on a.stcode=e.usercode 
                                where a.stcode like '%' + @stcode + '%' and a.stname like '%' + @stname + '%' and a.grade like '%" + grade +
                                "%' and a.clid like '%' + @clid + '%'";
            sqlStr0 += sbWhere.ToString();
            // The outer select wraps the numbered query and keeps one page. The loop below reads
            // indexes 1 and 2 for student code and name and 10 to 13 for the account columns.
            string sqlStr1 = @"select stid, stcode, stname, grade, clid, sex, birthday, 
                                            tel, addr, status, userid, islockedout, createdate, lastlogindate
                                            remark, seq, startyear, year, clname, ctname, major from (" + sqlStr0 + ") t where rownumber between " +
                                             startRecordIndex + " and " + endRecordIndex + " order by seq, stcode ASC";
            SqlParameter[] listParms = new SqlParameter[3]{
                new SqlParameter("@stcode", SqlDbType.VarChar) { Value = stcode ?? string.Empty },
                new SqlParameter("@stname", SqlDbType.NVarChar) { Value = stname ?? string.Empty },
                new SqlParameter("@clid", SqlDbType.VarChar) { Value = clid ?? string.Empty }
            };
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr1, listParms);
            try
            {
                while (sdr.Read())
                {
                    AccountInfo accountInfo = new AccountInfo();
                    // userid is read through Convert.ToString, so a student without an account
                    // gets an empty UserId.
                    accountInfo.Userinfo.UserId = Convert.ToString(sdr[10]);
                    // UserCode and UserName come from the student's code and name, not from
                    // tab_users.
                    accountInfo.Userinfo.UserCode = Convert.ToString(sdr[1]);
                    accountInfo.Userinfo.UserName = Convert.ToString(sdr[2]);
                    // IsLockedOut starts as the lockStatus argument. It is replaced only when
                    // islockedout is non-NULL and parses as an integer, so for students without an
                    // account it keeps the filter value.
                    accountInfo.Userinfo.IsLockedOut = lockStatus;
                    int tempResult;
                    if (!DBNull.Value.Equals(sdr[11]) && Int32.TryParse(Convert.ToString(sdr[11]), out tempResult))
                    {
                        accountInfo.Userinfo.IsLockedOut = tempResult;
                    }
                    // The dates are read through their string form and DateTime.TryParse. When a
                    // date is NULL or does not parse, the property keeps its default on the new
                    // AccountInfo.
                    DateTime tempDatetime;
                    if (!DBNull.Value.Equals(sdr[12]) && DateTime.TryParse(Convert.ToString(sdr[12]), out tempDatetime))
                    {
                        accountInfo.Userinfo.CreateDateTime = tempDatetime;
                    }
                    if (!DBNull.Value.Equals(sdr[13]) && DateTime.TryParse(Convert.ToString(sdr[13]), out tempDatetime))
                    {
                        accountInfo.Userinfo.LastLoginDateTime = tempDatetime;
                    }
                    // As in the other paged readers, entries are appended to the caller's existing
                    // list.
                    list.Add(accountInfo);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// 获取指定年级、班级所有学生
        /// </summary>
        /// <param name="list">列表</param>
        /// <param name="grade">年级</param>
        /// <param name="clid">班级编号</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetAllStudents(ref IList<StuInfo> list, int grade, string clid)
        {
            // No paging: every student matching the grade digits and the clid pattern is read. A
            // null or empty clid removes the class filter. grade uses the same substring match as
            // GetPagedStudent, so 2 matches 2, 12 and 20.
            string sqlStr = @"select a.stid, a.stcode, a.stname, a.grade, a.clid, a.sex, a.birthday, 
                                a.tel, a.addr, a.status, 
                                a.remark, a.seq, a.startyear, c.year, c.clname, d.ctname, c.major, row_number() over(order by a.seq, a.stcode ASC) as rownumber from tab_Student a 
                                left join tab_class c on c.clid = a.clid
                                left join tab_classtype d on d.ctid = c.ctid
                                where a.grade like '%" + grade+"%' and a.clid like '%' + @clid + '%'";
            SqlParameter parm = new SqlParameter("@clid", SqlDbType.VarChar);
            // Null becomes an empty string, so the pattern is '%%' and matches every non-null
            // clid.
            parm.Value = clid ?? string.Empty;
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr, parm);
            try
            {
                // The mapping follows GetPagedStudent. A row with a NULL major or class type name
                // stops the read and returns false, and the students already added remain in the
                // list.
                while (sdr.Read())
                {
                    StuInfo stuInfo = new StuInfo();
                    stuInfo.Stid = Guid.Parse(Convert.ToString(sdr[0]));
                    stuInfo.Stcode = sdr.GetString(1);
                    stuInfo.Stname = sdr.GetString(2);
                    stuInfo.Grade = Convert.ToInt32(sdr[3]);
                    stuInfo.Startyear = Convert.ToInt32(sdr[12]);
                    stuInfo.Clinfo.Year = Convert.ToInt32(sdr[13]);
                    stuInfo.Sex = Convert.ToString(sdr[5]);
                    stuInfo.Tel = Convert.ToString(sdr[7]);
                    stuInfo.Addr = Convert.ToString(sdr[8]);
                    stuInfo.Status = Convert.ToInt32(sdr[9]);
                    stuInfo.Remark = Convert.ToString(sdr[10]);
                    stuInfo.Clinfo.Clname = Convert.ToString(sdr[14]);
                    stuInfo.Clinfo.Major = sdr.GetString(16);
                    stuInfo.Clinfo.Ctinfo.Ctname = sdr.GetString(15);
                    stuInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(sdr[4]));
                    if (!DBNull.Value.Equals(sdr[6]))
                    {
                        stuInfo.Birthday = sdr.GetDateTime(6);
                    }
                    if (!DBNull.Value.Equals(sdr[11]))
                    {
                        stuInfo.Seq = sdr.GetInt32(11);
                    }
                    list.Add(stuInfo);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// 为学生批量生成账户
        /// </summary>
        /// <param name="generatetype">生成类型</param>
        /// <param name="preaccount">账号前缀</param>
        /// <param name="stcodeArr">学号列表</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GenerateBatchAccount(int generatetype, string preaccount, string[] stcodeArr)
        {
            // generatetype 0 deletes the listed codes' accounts and creates them again. Any other
            // value only adds accounts that are missing and leaves existing ones untouched.
            if (generatetype == 0)
            {
                return GenerateAllBatchAccount(preaccount, stcodeArr);
            }
            else
            {
                return GeneratePartBatchAccount(preaccount, stcodeArr);
            }
        }

        /// <summary>
        /// 为学生批量生成账户[删除所有账户后重新添加]
        /// </summary>
        /// <param name="preaccount">账号前缀</param>
        /// <param name="stcodeArr">学号列表</param>
        /// <returns>成功返回True，否则返回False</returns>
        private bool GenerateAllBatchAccount(string preaccount, string[] stcodeArr)
        {
            // One parameter is built per code, with a comma-separated placeholder list. For three
            // codes the text becomes "@usercode0,@usercode1,@usercode2" once the trailing comma is
            // removed. Names are numbered from deleteParms.Count, which keeps each placeholder in
            // step with its parameter.
            StringBuilder sbstcodeArr = new StringBuilder("");
            List<SqlParameter> deleteParms = new List<SqlParameter>();
            foreach (string item in stcodeArr)
            {
                sbstcodeArr.AppendFormat("@usercode{0},", deleteParms.Count);
                // A null code becomes an empty string for the delete.
                deleteParms.Add(new SqlParameter("@usercode" + deleteParms.Count, SqlDbType.VarChar) { Value = item ?? string.Empty });
            }
            if (stcodeArr.Length > 0)
            {
                sbstcodeArr.Remove(sbstcodeArr.Length - 1, 1);
            }
            // Only the generated placeholder names are placed into the SQL text; the codes
            // themselves travel as parameter values.
            string deleteSql = "delete from [tab_users] where usercode in (" + sbstcodeArr.ToString() + ")";
            string insertSql = @"insert into [tab_users] 
                                (userid, usercode, password, islockedout, createdate) 
                                values
                                (@userid, @usercode, @password, @islockedout, @createdate)";
            SqlParameter[] parms = new SqlParameter[5]{
                new SqlParameter("@userid", SqlDbType.VarChar, 50),
                new SqlParameter("@usercode", SqlDbType.VarChar, 50),
                new SqlParameter("@password", SqlDbType.VarChar, 50),
                new SqlParameter("@islockedout", SqlDbType.Int),
                new SqlParameter("@createdate", SqlDbType.DateTime)
            };

            // Every generated account gets the DefaultPassword app setting, the UnLocked lock
            // value and one shared timestamp taken before the loop, so all rows in a batch have
            // the same createdate.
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

                // The delete runs first inside the transaction. Every listed account is then
                // inserted again, so earlier passwords and lock states are replaced. If any insert
                // throws, the rollback also brings back the deleted rows.
                SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, deleteSql, deleteParms.ToArray());
                foreach (string item in stcodeArr)
                {
                    // The account id is the prefix followed by the student code: prefix "st" and
                    // code "1001" give userid "st1001". usercode holds the bare code, which is the
                    // column the account pager joins on. A null prefix concatenates as empty.
                    parms[0].Value = preaccount+item;
                    parms[1].Value = item;
                    SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, insertSql, parms);
                }
                // Deletes and inserts become permanent together here.
                sqlTran.Commit();
                return true;
            }
            catch (Exception ex)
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
        /// 为学生批量生成账户[检测账户是否存在，不存在则添加]
        /// </summary>
        /// <param name="preaccount">账号前缀</param>
        /// <param name="stcodeArr">学号列表</param>
        /// <returns>成功返回True，否则返回False</returns>
        private bool GeneratePartBatchAccount(string preaccount, string[] stcodeArr)
        {
            // Existence is judged by usercode alone, so an existing account keeps its userid,
            // password and lock state even when preaccount differs.
            string existsSql = "select count(*) from [tab_users] where usercode=@usercode";
            string insertSql = @"insert into [tab_users] 
                                (userid, usercode, password, islockedout, createdate) 
                                values
                                (@userid, @usercode, @password, @islockedout, @createdate)";
            SqlParameter[] parms = new SqlParameter[5]{
                new SqlParameter("@userid", SqlDbType.VarChar, 50),
                new SqlParameter("@usercode", SqlDbType.VarChar, 50),
                new SqlParameter("@password", SqlDbType.VarChar, 50),
                new SqlParameter("@islockedout", SqlDbType.Int),
                new SqlParameter("@createdate", SqlDbType.DateTime)
            };

            // Same defaults as GenerateAllBatchAccount: the configured default password, UnLocked,
            // and one timestamp for the whole batch.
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
                object obj = null;
                foreach (string item in stcodeArr)
                {
                    parms[0].Value = preaccount+item;
                    parms[1].Value = item;
                    // The check receives all five parameters but uses only @usercode. Because it
                    // runs in the same transaction, a code repeated in stcodeArr gets only one
                    // account: the second check sees the first insert.
                    obj = SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, existsSql, parms);
                    //若账户不存在
                    if (Convert.ToInt32(obj) == 0)
                    {
                        SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, insertSql, parms);
                    }
                }
                // All new accounts commit together; on failure the rollback removes every account
                // added in this call.
                sqlTran.Commit();
                return true;
            }
            catch (Exception ex)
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
        /// 批量重置学生账户密码
        /// </summary>
        /// <param name="usercodeArr">账号列表</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool ResetPassword(string[] usercodeArr)
        {
            // Builds the IN list the same way as GenerateAllBatchAccount; two codes give
            // "@usercode0,@usercode1".
            StringBuilder sbusercodeArr = new StringBuilder("");
            List<SqlParameter> parms = new List<SqlParameter>();
            foreach (string item in usercodeArr)
            {
                sbusercodeArr.AppendFormat("@usercode{0},", parms.Count);
                parms.Add(new SqlParameter("@usercode" + parms.Count, SqlDbType.VarChar) { Value = item ?? string.Empty });
            }
            if (usercodeArr.Length > 0)
            {
                sbusercodeArr.Remove(sbusercodeArr.Length - 1, 1);
            }
            // @password is added after the code parameters and binds by name. When DefaultPassword
            // is missing, every listed account's password is set to an empty string.
            parms.Add(new SqlParameter("@password", SqlDbType.VarChar) { Value = System.Configuration.ConfigurationManager.AppSettings["DefaultPassword"] ?? string.Empty });
            string updateSql = "update [tab_users] set password=@password"+
                "  where usercode in ("+sbusercodeArr.ToString()+")";
            try
            {
                // Returns true whenever the statement runs, even if no listed code matched an
                // account. Only an exception gives false.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, updateSql, parms.ToArray());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 批量设置学生账户锁定状态
        /// </summary>
        /// <param name="usercodeArr">账号列表</param>
        /// <param name="lockStatus">锁定状态</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool SetLockStatus(string[] usercodeArr, int lockStatus)
        {
            // Builds the parameterised IN list as in ResetPassword.
            StringBuilder sbusercodeArr = new StringBuilder("");
            List<SqlParameter> parms = new List<SqlParameter>();
            foreach (string item in usercodeArr)
            {
                sbusercodeArr.AppendFormat("@usercode{0},", parms.Count);
                parms.Add(new SqlParameter("@usercode" + parms.Count, SqlDbType.VarChar) { Value = item ?? string.Empty });
            }
            if (usercodeArr.Length > 0)
            {
                sbusercodeArr.Remove(sbusercodeArr.Length - 1, 1);
            }
            // lockStatus is an int written into the statement text and stored as given, without
            // checking it against LockStatusEnum. The GetPagedStudentAccount lock filters look for
            // the values 1 and 2.
            string updateSql = "update [tab_users] set islockedout="+lockStatus+
                " where usercode in ("+sbusercodeArr.ToString()+")";
            try
            {
                // True means the statement ran; how many accounts matched is not checked.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, updateSql, parms.ToArray());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 学生转班
        /// </summary>
        /// <param name="ayid">学年学期ID</param>
        /// <param name="stidArr">学生ID数据</param>
        /// <param name="destinationclid">目的班级ID</param>
        /// <param name="userCode">操作人账号</param>
        /// <param name="remark">备注</param>
        /// <param name="affectCount">受影响的学生数量</param>
        /// <returns>转班成功返回True，否则返回False</returns>
        public bool ShiftClass(Guid ayid, Guid[] stidArr, Guid destinationclid, string userCode, string remark, out int affectCount)
        {
            // affectCount counts only students whose class actually changed, and it is set back to
            // 0 if anything fails.
            affectCount = 0;
            // All three statements for a student share one parameter array. The select uses @stid,
            // the update uses @destinationclid and @stid, and the history insert uses all six
            // parameters.
            string selectSql = "select clid from [tab_student] where stid=@stid";
            string updateSql = "update [tab_student] set clid=@destinationclid where stid=@stid";
            string insertSql = @"insert into [tab_shiftclassrecord] 
                                    (
                                        ayid, 
                                        stid, 
                                        sourceclid, 
                                        destinationclid, 
                                        shifttime, 
                                        usercode, 
                                        remark
                                    )
                                    values
                                    (
                                        @ayid, 
                                        @stid, 
                                        @sourceclid, 
                                        @destinationclid, 
                                        getdate(), 
                                        @usercode, 
                                        @remark
                                    )";
            SqlParameter[] parms = new SqlParameter[6]{
                new SqlParameter("@ayid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@stid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@sourceclid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@destinationclid", SqlDbType.UniqueIdentifier),
                new SqlParameter("@usercode", SqlDbType.VarChar),
                new SqlParameter("@remark", SqlDbType.Text)
            };
            // Values that are the same for the whole batch are bound once. @stid and @sourceclid
            // start as NULL and are set for each student in the loop.
            parms[0].Value = ayid;
            parms[1].Value = DBNull.Value;
            parms[2].Value = DBNull.Value;
            parms[3].Value = destinationclid;
            parms[4].Value = userCode;
            parms[5].Value = remark;
            SqlTransaction sqlTran = null;
            SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                // One transaction covers the class lookups, updates and history inserts for every
                // student.
                sqlTran = conn.BeginTransaction();
                Guid sourceclid;

                foreach (Guid stid in stidArr)
                {
                    // When the student does not exist or its clid is NULL, the scalar converts to
                    // an empty string, Guid.Parse throws, and the whole batch is rolled back with
                    // false.
                    parms[1].Value = stid;
                    //取学生原始班级
                    sourceclid = Guid.Parse(Convert.ToString(SQLHelper.ExecuteScalar(sqlTran, CommandType.Text, selectSql, parms)));
                    // Students already in the destination class are skipped: no update, no history
                    // row and no count. Five ids with two already in the destination give
                    // affectCount 3.
                    if (!sourceclid.Equals(destinationclid))
                    {
                        //原始班级与目的班级不同
                        parms[2].Value = sourceclid;
                        // The class update runs before the history insert, which records the
                        // source and destination class and takes shifttime from the server's
                        // getdate(). If either statement fails, the rollback undoes this student
                        // and every earlier one.
                        SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, updateSql, parms);
                        SQLHelper.ExecuteNonQuery(sqlTran, CommandType.Text, insertSql, parms);
                        affectCount = affectCount + 1;
                    }
                }
                
                // Class changes and their history rows for the whole array become permanent
                // together.
                sqlTran.Commit();
                return true;
            }
            catch (Exception ex)
            {
                if (sqlTran != null)
                {
                    sqlTran.Rollback();
                }
                // The count is reset because the rollback discarded every change counted so far.
                affectCount = 0;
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
        /// 学生转年级
        /// </summary>
        /// <param name="ayid">学年学期ID</param>
        /// <param name="stidArr">学生ID数据</param>
        /// <param name="destinationgrade">目的年级</param>
        /// <param name="destinationclid">目的班级ID</param>
        /// <param name="userCode">操作人账号</param>
        /// <param name="remark">备注</param>
        /// <param name="affectCount">受影响的学生数量</param>
        /// <returns>转年级成功返回True，否则返回False</returns>
        public bool ShiftGrade(Guid ayid, Guid[] stidArr, int destinationgrade, Guid destinationclid, string userCode, string remark, out int affectCount)
        {
            affectCount = 0;
            return false;
        }
        
        /// <summary>
        /// 获取学生的分页转班记录
        /// </summary>
        /// <param name="list">学生转班记录列表</param>
        /// <param name="pageIndex">查询页码</param>
        /// <param name="pageSize">查询页面显示行数</param>
        /// <param name="recordCount">符合条件的记录总数</param>
        /// <param name="stcode">学号</param>
        /// <param name="stname">姓名</param>
        /// <returns>成功返回True，否则返回False</returns>
        public bool GetPagedShiftClassStudent(ref IList<ShiftClassInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname)
        {
            // Same inclusive, 1-based page bounds as the student pagers.
            int startRecordIndex = (pageIndex - 1) * pageSize + 1;
            int endRecordIndex = startRecordIndex + pageSize - 1;
            // Counts shift records, not students, filtered by substrings of the student's code and
            // name. A student moved twice counts twice.
            string getRecordCountSql = @"select COUNT(a.stid) from [tab_shiftclassrecord] a
		                                        inner join [tab_student] b 
			                                        on a.stid=b.stid
		                                        where b.stcode like '%' + @stcode + '%'
			                                        and b.stname like '%' + @stname + '%'";
            // Null filters become empty strings so the '%%' pattern matches every non-null value.
            SqlParameter[] countParms = new SqlParameter[2]{
                new SqlParameter("@stcode", SqlDbType.VarChar) { Value = stcode ?? string.Empty },
                new SqlParameter("@stname", SqlDbType.NVarChar) { Value = stname ?? string.Empty }
            };
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, getRecordCountSql, countParms));

            // Each record joins its academic year, the source class (alias c) and the destination
            // class (alias d) through two joins to tab_class, plus the student. Rows are numbered
            // newest shift first.
            string sqlStr0 = @"select 
	                                e.stcode,
	                                e.stname,
	                                b.ayname,
	                                b.ayterm,
	                                a.shifttime,
	                                c.year syear,
	                                c.clname sclname,
	                                d.year dyear,
	                                d.clname dclname,
	                                a.usercode,
	                                a.remark,
                                    row_number() over(order by a.shifttime desc) as rownumber
                                    from [tab_shiftclassrecord] a
	                                inner join [tab_academicyear] b on a.ayid=b.ayid
	                                inner join [tab_class] c on a.sourceclid=c.clid
	                                inner join [tab_class] d on a.destinationclid=d.clid
	                                inner join [tab_student] e on a.stid=e.stid
                                    where 
	                                e.stcode like '%' + @stcode + '%'
	                                and
	                                e.stname like '%' + @stname + '%'";
            // The outer select keeps the requested page and sorts again by shifttime descending.
            string sqlStr1 = @"select stcode, stname, ayname, ayterm, shifttime, syear, 
                                sclname, dyear, dclname, usercode, remark
                                    from (" + sqlStr0 + ") t where rownumber between " +
                                            startRecordIndex + " and " + endRecordIndex + " order by shifttime desc";
            SqlParameter[] listParms = new SqlParameter[2]{
                new SqlParameter("@stcode", SqlDbType.VarChar) { Value = stcode ?? string.Empty },
                new SqlParameter("@stname", SqlDbType.NVarChar) { Value = stname ?? string.Empty }
            };
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlStr1, listParms);
            try
            {
                while (sdr.Read())
                {
                    ShiftClassInfo item = new ShiftClassInfo();
                    item.Stcode = Convert.ToString(sdr[0]);
                    item.Stname = Convert.ToString(sdr[1]);
                    item.Ayname = Convert.ToString(sdr[2]);
                    item.Term = Convert.ToString(sdr[3]);
                    // Convert.ToDateTime and Convert.ToInt32 throw on DBNull, so a NULL shift time
                    // or class year ends the read with false. The text columns become empty
                    // strings when NULL.
                    item.ShiftTime = Convert.ToDateTime(sdr[4]);
                    // SourceGrade and DestinationGrade are filled from the class year columns
                    // (syear and dyear), not from the student's grade.
                    item.SourceGrade = Convert.ToInt32(sdr[5]);
                    item.SourceClname = Convert.ToString(sdr[6]);
                    item.DestinationGrade = Convert.ToInt32(sdr[7]);
                    item.DestinationClname = Convert.ToString(sdr[8]);
                    item.Usercode = Convert.ToString(sdr[9]);
                    item.Remark = Convert.ToString(sdr[10]);
                    // Records are appended to the caller's existing list, newest first within the
                    // page.
                    list.Add(item);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }
    }
}
