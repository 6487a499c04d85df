/*
 * Reads and writes the exam-analysis SQL Server database. It covers exams, the classes and
 * students attached to each exam, raw and per-question scores, calculation status, and a large set
 * of report queries returned as entity lists, DataTables and DataSets. Each method builds its own
 * commands and parameters, runs them through the static SQLHelper against
 * SQLHelper.connectionStringToExamAnalysis or on a SqlConnection it opens itself, and keeps
 * nothing between calls. The data flows in stages: AddClassesByExid links classes to an exam,
 * InitExamstudents copies those classes' students into [tab_exam.student] with status 0, and
 * QuitExam and JoinExam switch that status. Score entry, import and report methods then select
 * only status 0 candidates, and the stored procedures run the calculations. Most methods report
 * failure through a bool, a null result or an errorcode out value rather than by throwing.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;

using Entity;
using IDAL;
using DBUtility;

namespace SQLServerDAL
{
    /// <summary>
    /// Has no fields, so every instance behaves the same. Several report methods create a fresh
    /// ExamDAL, SubDAL or ClDAL mid-query just to look up an exam, subject or class name.
    /// </summary>
    public class ExamDAL : IExamDAL
    {
        /// <summary>
        /// 新增考试
        /// </summary>
        /// <returns></returns>
        public bool Add(ExamInfo examInfo,out int errorcode)
        {
            // Returns true only when the insert changes a row. errorcode is 0 on success. It is 1
            // when an exam with the same academic year, grade, major and name already exists. It
            // is 2 when the insert changes nothing or when any exception is thrown, and that
            // includes a failure of the duplicate check itself.
            errorcode = 0;

            // The duplicate check keys on all four columns together, so a name can be reused in
            // another grade, major or academic year. Example: an exam already stored for grade 10
            // does not block the same name for grade 11 of the same year.
            string strSql = "select count(*) from tab_exam where ayid=@ayid and grade=@grade and major=@major and exname=@exname";

            // No exid is supplied by this statement and none is read back, so the caller does not
            // learn the new exam's id from this method. It has to look the exam up afterwards, for
            // example with GetPagedExam.
            string strSql1 = @"insert into tab_exam (exname, ayid, exsdate, exedate, extype, grade, major, percentage, forbiddenstatus)
                                values (@exname, @ayid, @exsdate, @exedate, @extype, @grade, @major, @percentage, @forbiddenstatus)";

            // One parameter array serves both the count query and the insert. The count query
            // names only four of the nine parameters; SQL Server accepts declared parameters that
            // a statement does not reference.
            SqlParameter[] parameters = {
					new SqlParameter("@exname", SqlDbType.VarChar, 50),
                    new SqlParameter("@ayid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@exsdate", SqlDbType.DateTime),
                    new SqlParameter("@exedate", SqlDbType.DateTime),
                    new SqlParameter("@extype", SqlDbType.VarChar, 50),
                    new SqlParameter("@grade", SqlDbType.Int),
                    new SqlParameter("@major", SqlDbType.VarChar, 50),
                    new SqlParameter("@percentage", SqlDbType.Decimal),
                    new SqlParameter("@forbiddenstatus", SqlDbType.Int)
			};

            parameters[0].Value = examInfo.Exname;
            parameters[1].Value = examInfo.Ayinfo.Ayid;
            // Null dates are sent as DBNull so the columns hold NULL. The readers in this class
            // then leave Exsdate and Exedate unassigned for such rows.
            parameters[2].Value = (examInfo.Exsdate != null) ? examInfo.Exsdate : Convert.DBNull;
            parameters[3].Value = (examInfo.Exedate != null) ? examInfo.Exedate : Convert.DBNull;
            parameters[4].Value = examInfo.Extype;
            parameters[5].Value = examInfo.Grade;
            parameters[6].Value = examInfo.Major;
            // A missing percentage is stored as 100. The term and year reports multiply each score
            // by percentage/100, so 100 keeps full weight. Example: a percentage of 40 turns a
            // score of 90 into 36 in those reports.
            parameters[7].Value = (examInfo.Percentage != null) ? examInfo.Percentage : 100;
            // A missing forbidden status is stored as 2. GetExamStatus treats only 1 as Close,
            // so a new exam reads as Open there.
            parameters[8].Value = (examInfo.ForbiddenStatus != null) ? examInfo.ForbiddenStatus : 2;

            try
            {
                // The count comes back as an object; Convert.ToInt32 turns it into an int.
                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                int count = Convert.ToInt32(obj);

                //判断年级中是否有相同考试名称
                if (count > 0)
                {
                    // Nothing is written for a duplicate name; the caller only sees false with
                    // errorcode 1.
                    errorcode = 1;
                    return false;
                }

                // A result of zero changed rows reaches the errorcode 2 path without any exception
                // being thrown.
                int result = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                if (result > 0) return true;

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
        /// 修改考试
        /// </summary>
        /// <returns></returns>
        public bool Update(ExamInfo examInfo, out int errorcode)
        {
            // Only name, type, dates, forbidden status and percentage change. Academic year, grade
            // and major keep their stored values, and Add's duplicate-name check is not repeated
            // here. This method has no try block, so a database error reaches the caller as an
            // exception instead of an errorcode.
            errorcode = 0;
            
            string strSql = @"update tab_exam set  
                                 exname=@exname, extype=@extype, exsdate=@exsdate,
                                 exedate=@exedate, forbiddenstatus=@forbiddenstatus,
                                 percentage=@percentage
                                 where exid=@exid";

            SqlParameter[] parameters = {
					new SqlParameter("@exname", SqlDbType.VarChar, 50),
                    new SqlParameter("@extype", SqlDbType.VarChar, 50),
                    new SqlParameter("@exsdate", SqlDbType.DateTime),
                    new SqlParameter("@exedate", SqlDbType.DateTime),
                    new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@forbiddenstatus", SqlDbType.Int),
                    new SqlParameter("@percentage", SqlDbType.Decimal)
			};

            parameters[0].Value = examInfo.Exname;
            parameters[1].Value = examInfo.Extype;
            parameters[2].Value = (examInfo.Exsdate != null) ? examInfo.Exsdate : Convert.DBNull;
            parameters[3].Value = (examInfo.Exedate != null) ? examInfo.Exedate : Convert.DBNull;
            // exid is the only key. An id that matches no exam changes no row, which returns false
            // with errorcode 1.
            parameters[4].Value = examInfo.Exid;
            // A missing forbidden status becomes 2 and a missing percentage 100, as in Add.
            parameters[5].Value = (examInfo.ForbiddenStatus != null) ? examInfo.ForbiddenStatus : 2;
            parameters[6].Value = (examInfo.Percentage != null) ? examInfo.Percentage : 100;

            int result = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
            if (result > 0) return true;

            errorcode = 1;
            return false;
        }

        /// <summary>
        /// 删除考试
        /// </summary>
        /// <returns></returns>
        public bool Delete(Guid[] exidArr,out int errorcode)
        {
            // Runs the stored procedure cp_deleteexam once for each id, in array order, on one
            // connection opened here. This method opens no transaction of its own, so an exception
            // stops the loop at the failing id.
            errorcode = 0;

            // The same two parameter objects are reused for every id. @exid carries the current id
            // and @status receives the procedure's result.
            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@status", SqlDbType.Int)
			};

            // The DBNull only gives @status a value before the first call. Because its Direction
            // becomes Output, the procedure's value replaces it after each execution.
            parameters[1].Value = Convert.DBNull;

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);

            try
            {
                conn.Open();

                for (int i = 0; i < exidArr.Length; i++)
                {
                    // A new SqlCommand is built for each id, while the parameter objects stay
                    // shared across all of them.
                    SqlCommand cmd = new SqlCommand("cp_deleteexam", conn);
                    cmd.CommandType = CommandType.StoredProcedure;

                    parameters[0].Value = exidArr[i];
                    parameters[1].Direction = ParameterDirection.Output;

                    cmd.Parameters.AddRange(parameters);

                    // The procedure runs here. Its output lands in parameters[1] when
                    // ExecuteNonQuery returns.
                    cmd.ExecuteNonQuery();

                    // Clearing the collection detaches the shared parameters. ADO.NET refuses to
                    // add an SqlParameter that still belongs to another command's collection, so
                    // the next AddRange depends on this line. The parameter objects keep their
                    // values after Clear, which is why parameters[1] can still be read below.
                    cmd.Parameters.Clear();

                    // Statuses are added up across ids, so any nonzero status makes the method
                    // return false, yet the loop still processes the remaining ids. Example: three
                    // ids returning 0, 1 and 0 leave errorcode at 1 and return false. If the
                    // procedure leaves @status as DBNull, Convert.ToInt32 throws and the catch
                    // sets errorcode to 1.
                    errorcode += Convert.ToInt32(parameters[1].Value);
                }

                conn.Close();

                // An empty exidArr runs no command and returns true with errorcode 0.
                return errorcode == 0;
            }
            catch (Exception)
            {
                // An exception replaces any sum gathered so far with 1. The finally block still
                // closes the connection.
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
        /// 根据考试Id查询单个考试信息
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="examInfo"></param>
        /// <returns></returns>
        public bool GetExamById(Guid exid, ref ExamInfo examInfo)
        {
            // Fills the caller's examInfo in place from the row with this exid. A missing exam and
            // a found one both return true; only the contents of examInfo differ. False means an
            // exception, for example a NULL name or type reaching GetString.
            string strSql = @"select a.exid, a.exname, a.extype, a.exsdate, a.exedate, 
                                a.ayid, a.major, a.grade, a.percentage from tab_exam a where a.exid=@exid";

            SqlParameter parameter = new SqlParameter("@exid", SqlDbType.UniqueIdentifier);
            parameter.Value = exid;

            // ExecuteReader is called before the try block. If the query cannot be run, the
            // exception goes to the caller instead of becoming a false result.
            SqlDataReader reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameter);

            try
            {
                if (reader.Read())
                {
                    // Ids are read through Convert.ToString and Guid.Parse rather than GetGuid.
                    // This accepts a uniqueidentifier value or text holding a Guid.
                    examInfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    examInfo.Exname = reader.GetString(1);
                    examInfo.Extype = reader.GetString(2);
                    
                    // Major and grade go through Convert. A NULL major becomes an empty string,
                    // while a NULL grade cannot be converted and ends the call with false.
                    examInfo.Ayinfo.Ayid = Guid.Parse(Convert.ToString(reader[5]));
                    examInfo.Major = Convert.ToString(reader[6]);
                    examInfo.Grade = Convert.ToInt32(reader[7]);

                    // The dates are assigned only when not NULL. For NULL columns, whatever the
                    // passed examInfo already held for Exsdate and Exedate is kept.
                    if (!DBNull.Value.Equals(reader[3]))
                    {
                        examInfo.Exsdate = reader.GetDateTime(3);
                    }

                    if (!DBNull.Value.Equals(reader[4]))
                    {
                        examInfo.Exedate = reader.GetDateTime(4);
                    }

                    // A NULL percentage reads as 100, the same default Add and Update store.
                    // forbiddenstatus is not selected, so ForbiddenStatus keeps the caller's
                    // value.
                    if (!DBNull.Value.Equals(reader[8]))
                    {
                        examInfo.Percentage = Convert.ToDecimal(reader[8]);
                    }
                    else
                    {
                        examInfo.Percentage = 100;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 分页查询考试
        /// </summary>
        /// <param name="list"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="recordCount"></param>
        /// <param name="exname"></param>
        /// <param name="ayid"></param>
        /// <param name="grade"></param>
        /// <returns></returns>
        public bool GetPagedExam(ref IList<ExamInfo> list, int pageIndex, int pageSize, out int recordCount,
                                                                        string exname, Guid ayid,
                                                                        int? grade)
        {
            // Page numbers start at 1 and are turned into inclusive row_number bounds. Example:
            // pageIndex 3 with pageSize 20 gives minIndex 41 and maxIndex 60. pageIndex 0 with
            // pageSize 20 gives -19 to 0, which matches no row because row_number starts at 1.
            int minIndex = (pageIndex - 1) * pageSize + 1;
            int maxIndex = minIndex + pageSize - 1;

            SqlParameter[] parameters = {
					new SqlParameter("@exname", SqlDbType.VarChar)
			};

            // A null exname becomes an empty string. LIKE '%' + '' + '%' then matches every
            // non-NULL name, so no name filter applies.
            parameters[0].Value = (exname != null) ? exname : "";

            // recordCount covers every matching exam before paging, so the caller can work out the
            // number of pages. The ayid Guid is written into the text in its default hyphenated
            // form and matched with LIKE. A grade, when given, is appended as an integer equality,
            // and a null grade adds no grade condition. count(exname) skips rows whose exname is
            // NULL.
            string strSql = "select count(exname) from tab_exam where exname like '%' + @exname + '%' and ayid like '%"
                                                                + ayid + "%' "
                                                                + ((grade != null) ? "and grade = " + Convert.ToInt32(grade) : "");
            // The count is read as a scalar and converted with Convert.ToInt32; a query error here
            // is thrown to the caller because it happens before the try block.
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters));

            // row_number numbers the whole filtered set by grade, highest first. The inner join to
            // tab_academicyear keeps only exams whose ayid has an academic-year row, and that row
            // supplies ayname and ayterm.
            strSql = @"select a.exid, a.exname, a.ayid, a.exsdate, a.exedate, a.extype, a.major, b.ayname, b.ayterm, a.grade, a.forbiddenstatus, a.percentage,
                                    row_number() over(order by a.grade desc) as rownumber from tab_exam a
                                    inner join tab_academicyear b on b.ayid = a.ayid
                                  where a.ayid like '%" + ayid + "%' and a.exname like '%' + @exname + '%' "
                                    + ((grade != null) ? "and grade = " + Convert.ToInt32(grade) : "");

            // The outer query keeps only the numbered window and sorts it by grade again, so a
            // page holds at most pageSize rows.
            strSql = "select  exid, exname, ayid, exsdate, exedate, extype, major, ayname, ayterm, grade, forbiddenstatus, percentage from (" + strSql
                        + ") t where rownumber between " + minIndex + " and " + maxIndex + " order by grade desc";

            SqlDataReader reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
            
            try
            {
                // Rows are appended to the caller's list, which this method does not clear first.
                while (reader.Read())
                {
                    ExamInfo examInfo = new ExamInfo();
                    examInfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    // GetString and GetInt32 throw on NULL. A NULL name, type, major,
                    // academic-year name, term or grade therefore ends the loop with false, and
                    // rows already added stay in the list.
                    examInfo.Exname = reader.GetString(1);
                    examInfo.Ayinfo.Ayid = Guid.Parse(Convert.ToString(reader[2]));
                    examInfo.Extype = reader.GetString(5);
                    
                    examInfo.Ayinfo.Ayname = reader.GetString(7);
                    examInfo.Ayinfo.Ayterm = reader.GetString(8);
                    examInfo.Grade = reader.GetInt32(9);

                    // A NULL forbiddenstatus reads as 0, which GetExamStatus would also treat as
                    // Open.
                    examInfo.ForbiddenStatus = 0;
                    if (!DBNull.Value.Equals(reader[10]))
                    {
                        examInfo.ForbiddenStatus = reader.GetInt32(10);
                    }

                    examInfo.Major = reader.GetString(6);

                    if (!DBNull.Value.Equals(reader[3]))
                    {
                        examInfo.Exsdate = reader.GetDateTime(3);
                    }

                    if (!DBNull.Value.Equals(reader[4]))
                    {
                        examInfo.Exedate = reader.GetDateTime(4);
                    }

                    if (!DBNull.Value.Equals(reader[11]))
                    {
                        examInfo.Percentage = Convert.ToDecimal(reader[11]);
                    }
                    else
                    {
                        examInfo.Percentage = 100;
                    }

                    list.Add(examInfo);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 根据考试Id指定班级群体
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="clidArr"></param>
        /// <returns></returns>
        public bool AddClassesByExid(Guid exid, Guid[] clidArr, out int errorcode)
        {
            // Replaces the exam's whole class set in one transaction. It deletes every
            // [tab_exam.class] row for exid and then inserts one row per entry of clidArr. Either
            // the full new set is committed, or the rollback restores the old set. An empty
            // clidArr leaves the exam with no classes. Candidate rows in [tab_exam.student] are
            // not touched here; InitExamstudents rebuilds them from this set.
            errorcode = 0;

            //删除原有关联
            string strSql = @"delete from [tab_exam.class] where exid=@exid";

            //插入新关联
            string strSql1 = @"insert into [tab_exam.class] (exid, clid) values (@exid, @clid)";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                parameters[0].Value = exid;
                // @clid starts as DBNull because the delete does not use it. It is overwritten
                // with each class id before that class's insert.
                parameters[1].Value = Convert.DBNull;

                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                // The delete and every insert run on this transaction, which the SQLHelper
                // overload taking a transaction uses for both its connection and its command.
                transaction = conn.BeginTransaction();

                //删除原有关联
                SQLHelper.ExecuteNonQuery(transaction, CommandType.Text, strSql, parameters);

                //插入新关联
                for (int i = 0; i < clidArr.Length; i++)
                {
                    // A class id that appears twice in clidArr is inserted once per occurrence. If
                    // the table rejects the repeated pair, the exception rolls back the delete as
                    // well.
                    parameters[1].Value = clidArr[i];

                    SQLHelper.ExecuteNonQuery(transaction, CommandType.Text, strSql1, parameters);
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                // errorcode is set before the rollback. A failure during the rollback itself would
                // escape the catch, and the finally block would still close the connection.
                errorcode = 1;
                if (transaction != null)
                {
                    transaction.Rollback();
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
        /// 获取考试包含的班级学生信息列表
        /// </summary>
        /// <param name="joinedList"></param>
        /// <param name="quitList"></param>
        /// <param name="exid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetStudentsByExid(Guid exid, string clid, ref IList<ExamstuInfo> joinedList, ref IList<ExamstuInfo> quitList, out int errorcode)
        {
            errorcode = 0;

            // joinedList receives the students taking part (status 0), ordered by examnum; quitList
            // receives those who withdrew (status 1), in no set order. clid is matched with LIKE,
            // so a null or empty clid returns every class of the exam.
            string strsql = @"select a.exid, a.clid, a.stid, a.roomnum, a.seatnum, a.examnum, a.status,
                                    b.clname, c.stcode, c.stname, c.sex
                                    from [tab_exam.student] a inner join [tab_class] b on a.clid=b.clid 
                                    inner join [tab_student] c on a.stid=c.stid 
                                    where a.status=0 and exid=@exid and a.clid like '%' + @clid + '%' order by examnum";

            string strsql1 = @"select a.exid, a.clid, a.stid, a.roomnum, a.seatnum, a.examnum, a.status,
                                    b.clname, c.stcode, c.stname, c.sex
                                    from [tab_exam.student] a inner join [tab_class] b on a.clid=b.clid 
                                    inner join [tab_student] c on a.stid=c.stid 
                                    where a.status=1 and exid=@exid and a.clid like '%' + @clid + '%'";

            // @clid is a VarChar, so the LIKE compares a.clid as text. A full Guid string matches
            // its own class, and a shorter fragment matches every class id that contains it.
            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.VarChar)
			};

            SqlDataReader reader = null;
            SqlDataReader reader1 = null;
            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = (clid != null) ? clid : "";

                // Both queries share the parameter array and run one after the other. The first
                // reader stays open until the finally block closes both.
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strsql, parameters);
                while (reader.Read())
                {
                    ExamstuInfo examstuInfo = new ExamstuInfo();

                    examstuInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    examstuInfo.Stuinfo.Clinfo.Clid = Guid.Parse(Convert.ToString(reader[1]));
                    examstuInfo.Stuinfo.Stid = Guid.Parse(Convert.ToString(reader[2]));
                    examstuInfo.Stuinfo.Clinfo.Clname = Convert.ToString(reader[7]);

                    examstuInfo.Stuinfo.Stcode = Convert.ToString(reader[8]);
                    examstuInfo.Stuinfo.Stname = Convert.ToString(reader[9]);
                    examstuInfo.Stuinfo.Sex = Convert.ToString(reader[10]);

                    // Room, seat and examinee numbers are read with Convert.ToString, so NULL
                    // values come back as empty strings rather than null.
                    examstuInfo.Roomnum = Convert.ToString(reader[3]);
                    examstuInfo.Seatnum = Convert.ToString(reader[4]);
                    examstuInfo.Examnum = Convert.ToString(reader[5]);

                    // A NULL status would make Convert.ToInt32 throw and end the call with
                    // errorcode 1.
                    examstuInfo.Status = Convert.ToInt32(reader[6]);

                    joinedList.Add(examstuInfo);
                }

                reader1 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strsql1, parameters);
                while (reader1.Read())
                {
                    ExamstuInfo examstuInfo = new ExamstuInfo();

                    examstuInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(reader1[0]));
                    examstuInfo.Stuinfo.Clinfo.Clid = Guid.Parse(Convert.ToString(reader1[1]));
                    examstuInfo.Stuinfo.Stid = Guid.Parse(Convert.ToString(reader1[2]));
                    examstuInfo.Stuinfo.Clinfo.Clname = Convert.ToString(reader1[7]);

                    examstuInfo.Stuinfo.Stcode = Convert.ToString(reader1[8]);
                    examstuInfo.Stuinfo.Stname = Convert.ToString(reader1[9]);
                    examstuInfo.Stuinfo.Sex = Convert.ToString(reader1[10]);

                    examstuInfo.Roomnum = Convert.ToString(reader1[3]);
                    examstuInfo.Seatnum = Convert.ToString(reader1[4]);
                    examstuInfo.Examnum = Convert.ToString(reader1[5]);

                    examstuInfo.Status = Convert.ToInt32(reader1[6]);

                    quitList.Add(examstuInfo);
                }

                // If either query throws, both lists keep the rows already added, and the method
                // returns false with errorcode 1.
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (reader1 != null)
                {
                    reader1.Close();
                }
            }
        }

        /// <summary>
        /// 初始化考试涉及的学生
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool InitExamstudents(Guid exid, out int errorcode)
        {
            // Rebuilds the exam's candidate list. It deletes every [tab_exam.student] row for
            // exid, then copies in, with status 0, every student of each class linked in
            // [tab_exam.class]. Earlier withdrawals and room, seat and examinee numbers are
            // therefore lost. The statements run one by one with no transaction, so an exception
            // after the delete returns false while the delete and any finished class inserts stay
            // in place.
            errorcode = 0;

            string strsql = @"select clid from [tab_exam.class] where exid=@exid";

            string strsql1 = @"delete from [tab_exam.student] where exid=@exid";

            // The insert copies every student whose current clid is the linked class. The class id
            // is written into each new row from the parameter, not from the student row.
            string strsql2 = @"insert into [tab_exam.student] (exid, clid, stid, status) 
                                    select @exid, @clid, stid, 0 from [tab_student] where
                                    clid=@clid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = Convert.DBNull;

                // The delete runs before the class list is read. @clid is still DBNull here and is
                // not used by this statement.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strsql1, parameters);

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strsql, parameters);
                while (reader.Read())
                {
                    Guid clid = Guid.Parse(Convert.ToString(reader[0]));
                    // @clid is the only value that changes per class; the insert uses it both as
                    // the stored column and as the student filter.
                    parameters[1].Value = clid;

                    // A class with no students inserts nothing. A class linked twice in
                    // [tab_exam.class] would have its students inserted twice.
                    SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strsql2, parameters);
                }

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 根据考试ID删除考试学生
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool DeleteAllExamstuByExid(Guid exid, out int errorcode)
        {
            // Removes every candidate row of the exam. The number of deleted rows is not checked,
            // so an exid with no candidates still returns true.
            errorcode = 0;

            string strsql = @"delete from [tab_exam.student] where exid=@exid";

            SqlParameter parameter = new SqlParameter("@exid", SqlDbType.UniqueIdentifier);
            parameter.Value = exid;

            try
            {
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strsql, parameter);

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
        }

        /// <summary>
        /// 设置学生退出考试
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="stidArr"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool QuitExam(Guid exid, string[] stidArr,out int errorcode)
        {
            // Marks each listed student as withdrawn, status 1, in one transaction. Ids arrive as
            // strings and are parsed here. A malformed id throws, which rolls back every update
            // made so far and returns errorcode 1. An id with no candidate row for the exam
            // updates nothing and is not reported.
            errorcode = 0;

            string strsql = @"update [tab_exam.student] set status=1 where exid=@exid and stid=@stid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@stid", SqlDbType.UniqueIdentifier)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                transaction = conn.BeginTransaction();

                // exid is set once for all updates; only @stid changes per student.
                parameters[0].Value = exid;

                // An empty stidArr commits an empty transaction and returns true.
                for (int i = 0; i < stidArr.Length; i++)
                {
                    parameters[1].Value = Guid.Parse(stidArr[i]);

                    SQLHelper.ExecuteNonQuery(transaction,
                                                    CommandType.Text,
                                                    strsql,
                                                    parameters);
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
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
        /// 设置学生参加考试
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="stidArr"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool JoinExam(Guid exid, string[] stidArr, out int errorcode)
        {
            // Sets status back to 0, which puts the student back into the joined list, the score
            // sheets and the reports that filter on status 0. Parsing, rollback and unmatched-id
            // handling are the same as in QuitExam.
            errorcode = 0;

            string strsql = @"update [tab_exam.student] set status=0 where exid=@exid and stid=@stid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@stid", SqlDbType.UniqueIdentifier)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                transaction = conn.BeginTransaction();

                parameters[0].Value = exid;

                for (int i = 0; i < stidArr.Length; i++)
                {
                    // Guid.Parse runs inside the transaction, so one bad id undoes every status
                    // already set in this call.
                    parameters[1].Value = Guid.Parse(stidArr[i]);

                    SQLHelper.ExecuteNonQuery(transaction,
                                                    CommandType.Text,
                                                    strsql,
                                                    parameters);
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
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
        /// 获取学年对应的考试列表
        /// </summary>
        /// <param name="ayid"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool GetExamByAyid(Guid ayid, IList<ExamInfo> list, out int errorcode)
        {
            // Appends every exam of the academic year to list in the order the database returns
            // them. Unlike GetExamById and GetPagedExam, it reads neither percentage nor forbidden
            // status, so those keep whatever a new ExamInfo holds.
            errorcode = 0;

            string strSql = @"select a.exid, a.exname, a.extype, a.exsdate, a.exedate, 
                                a.ayid, a.major, a.grade from tab_exam a where a.ayid=@ayid";

            SqlParameter[] parameters = {
					new SqlParameter("@ayid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                // The parameter is filled inside the try, so even a failure to run the query
                // returns false with errorcode 1.
                parameters[0].Value = ayid;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    ExamInfo examInfo = new ExamInfo();

                    examInfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    examInfo.Exname = reader.GetString(1);
                    examInfo.Extype = reader.GetString(2);

                    examInfo.Ayinfo.Ayid = Guid.Parse(Convert.ToString(reader[5]));
                    examInfo.Major = Convert.ToString(reader[6]);
                    examInfo.Grade = Convert.ToInt32(reader[7]);

                    if (!DBNull.Value.Equals(reader[3]))
                    {
                        examInfo.Exsdate = reader.GetDateTime(3);
                    }

                    if (!DBNull.Value.Equals(reader[4]))
                    {
                        examInfo.Exedate = reader.GetDateTime(4);
                    }

                    list.Add(examInfo);
                }

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        #region 成绩登录
        /// <summary>
        /// 获取考生成绩单
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exid"></param>
        /// <param name="clid"></param>
        /// <param name="subid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetExamstuScoreTable(ref IList<ScoreInfo> list, Guid exid,
                                                                                        Guid clid,
                                                                                        Guid subid,
                                                                                        out int errorcode)
        {
            // Builds the score-entry sheet for one class and subject. There is one ScoreInfo per
            // joined (status 0) candidate of the class, and score and absence are filled only
            // where a [tab_exam.score] row exists for that subject.
            errorcode = 0;

            // The subject filter sits in the left join condition, not in WHERE. Candidates without
            // a score row for the subject still appear, with NULL score and isabsent.
            string strSql = @"select a.exid, a.clid, a.stid, b.exname, c.clname, d.score, d.isabsent, e.stname, e.stcode
                                    from [tab_exam.student] a 
                                    inner join [tab_exam] b on a.exid=b.exid
                                    inner join [tab_class] c on a.clid=c.clid
                                    inner join [tab_student] e on a.stid=e.stid
                                    left join [tab_exam.score] d on a.exid=d.exid and a.clid=d.clid and a.stid=d.stid and d.subid=@subid
                                    where a.status=0 and a.exid=@exid and a.clid=@clid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = clid;
                parameters[2].Value = subid;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    ScoreInfo scoreInfo = new ScoreInfo();

                    // Subinfo is not filled from the query. A caller that hands this list to
                    // SaveExamstuScore has to set Subinfo.Subid on each item, because the save
                    // reads it.
                    scoreInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    scoreInfo.Examinfo.Exname = Convert.ToString(reader[3]);
                    scoreInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(reader[1]));
                    scoreInfo.Clinfo.Clname = Convert.ToString(reader[4]);
                    scoreInfo.Stuinfo.Stid = Guid.Parse(Convert.ToString(reader[2]));
                    scoreInfo.Stuinfo.Stname = Convert.ToString(reader[7]);
                    scoreInfo.Stuinfo.Stcode = Convert.ToString(reader[8]);

                    if (!DBNull.Value.Equals(reader[5]))
                    {
                        // The score is converted to text and parsed back as a decimal; both steps
                        // use the current culture, so the value round-trips.
                        scoreInfo.Score = decimal.Parse(Convert.ToString(reader[5]));
                    }

                    // Score and IsAbsent are assigned only when the left join found a score row;
                    // otherwise they keep their ScoreInfo defaults.
                    if (!DBNull.Value.Equals(reader[6]))
                    {
                        scoreInfo.IsAbsent = Convert.ToInt32(reader[6]);
                    }

                    list.Add(scoreInfo);
                }

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 获取考生问题单成绩单
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exid"></param>
        /// <param name="clid"></param>
        /// <param name="subid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetExamstuQuestionScoreTable(ref IList<ScoreInfo> list, Guid exid,
                                                                                        Guid clid,
                                                                                        Guid subid,
                                                                                        out int errorcode)
        {
            // Returns the same sheet as GetExamstuScoreTable, with one addition. Each ScoreInfo
            // also gets its QsList filled with one entry per question defined for the exam and
            // subject, carrying the student's question score where one was saved.
            errorcode = 0;

            string strSql = @"select a.exid, a.clid, a.stid, b.exname, c.clname, d.score, d.isabsent, e.stname, e.stcode
                                    from [tab_exam.student] a 
                                    inner join [tab_exam] b on a.exid=b.exid
                                    inner join [tab_class] c on a.clid=c.clid
                                    inner join [tab_student] e on a.stid=e.stid
                                    left join [tab_exam.score] d on a.exid=d.exid and a.clid=d.clid and a.stid=d.stid and d.subid=@subid
                                    where a.status=0 and a.exid=@exid and a.clid=@clid";

            // Every question in [tab_exam.subject.question] for the exam and subject is returned
            // for each student. The student filter is inside the left join, so unscored questions
            // come back with a NULL f.score.
            string strSql1 = @"select a.questionType, a.knowledgeBlock, a.knowledgePoint, 
                                    a.abilityLevel, a.primaryQuestionSeq, a.subQuestionSeq, 
                                    a.questionScore, f.score, a.expectRate 
                                    from [tab_exam.subject.question] a 
                                    left join [tab_exam.question.score] f 
                                    on a.exid=f.exid and a.subid=f.subid 
                                    and a.primaryQuestionSeq=f.primaryQuestionSeq
                                    and a.subQuestionSeq=f.subQuestionSeq 
                                    and f.stid=@stid 
                                    where a.exid=@exid 
                                    and a.subid=@subid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@stid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = clid;
                parameters[2].Value = subid;
                // @stid is DBNull for the student-level query, which does not use it. It is set to
                // each student's id just before that student's question query.
                parameters[3].Value = Convert.DBNull;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    ScoreInfo scoreInfo = new ScoreInfo();

                    scoreInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    scoreInfo.Examinfo.Exname = Convert.ToString(reader[3]);
                    scoreInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(reader[1]));
                    scoreInfo.Clinfo.Clname = Convert.ToString(reader[4]);
                    scoreInfo.Stuinfo.Stid = Guid.Parse(Convert.ToString(reader[2]));
                    scoreInfo.Stuinfo.Stname = Convert.ToString(reader[7]);
                    scoreInfo.Stuinfo.Stcode = Convert.ToString(reader[8]);

                    if (!DBNull.Value.Equals(reader[5]))
                    {
                        scoreInfo.Score = decimal.Parse(Convert.ToString(reader[5]));
                    }

                    if (!DBNull.Value.Equals(reader[6]))
                    {
                        scoreInfo.IsAbsent = Convert.ToInt32(reader[6]);
                    }

                    // The student id read from the outer row becomes the @stid filter for the
                    // question query that follows.
                    parameters[3].Value = scoreInfo.Stuinfo.Stid;

                    // A second reader is opened for each student while the outer reader is still
                    // being read, and it is closed once that student's questions are read.
                    SqlDataReader reader1 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                    while (reader1.Read())
                    {
                        QuesscoreInfo quesscoreInfo = new QuesscoreInfo();
                        quesscoreInfo.AbilityLevel = Convert.ToString(reader1[3]);

                        // ExpectRate, QuesScore and Score are assigned only when their columns are
                        // not NULL, so otherwise they keep their QuesscoreInfo defaults.
                        if (!DBNull.Value.Equals(reader1[8]))
                        {
                            quesscoreInfo.ExpectRate = Convert.ToDecimal(reader1[8]);
                        }

                        quesscoreInfo.KnowledgeBlock = Convert.ToString(reader1[1]);
                        quesscoreInfo.KnowledgePoint = Convert.ToString(reader1[2]);
                        quesscoreInfo.PrimaryQuesSeq = Convert.ToInt32(reader1[4]);
                        quesscoreInfo.SubQuesSeq = Convert.ToInt32(reader1[5]);
                        quesscoreInfo.QuesType = Convert.ToString(reader1[0]);

                        if (!DBNull.Value.Equals(reader1[6]))
                        {
                            quesscoreInfo.QuesScore = Convert.ToDecimal(reader1[6]);
                        }

                        if (!DBNull.Value.Equals(reader1[7]))
                        {
                            quesscoreInfo.Score = Convert.ToDecimal(reader1[7]);
                        }

                        // Questions are added in the order the query returns them; the query has
                        // no ORDER BY.
                        scoreInfo.QsList.Add(quesscoreInfo);
                    }
                    reader1.Close();

                    list.Add(scoreInfo);
                }

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 保存考生报考成绩
        /// </summary>
        /// <param name="list"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool SaveExamstuScore(IList<ScoreInfo> list, out int errorcode)
        {
            // Rewrites a class's scores for one subject in one transaction. It deletes the
            // existing [tab_exam.score] rows for the exam, class and subject of the first item,
            // then inserts one row per kept item. All items are expected to share those three
            // keys, because only the first item drives the delete. An empty list deletes nothing
            // and returns true.
            errorcode = 0;

            string strsql = @"delete from [tab_exam.score] 
                                where exid=@exid and clid=@clid and subid=@subid";

            string strsql1 = @"insert into [tab_exam.score] (exid, clid, subid, score, isabsent, stid)
                                values (@exid, @clid, @subid, @score, @isabsent, @stid)";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@score", SqlDbType.Decimal),
                    new SqlParameter("@isabsent", SqlDbType.Int),
                    new SqlParameter("@stid", SqlDbType.UniqueIdentifier)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                transaction = conn.BeginTransaction();

                // deleteflag makes the delete run exactly once, before the first insert and inside
                // the same transaction, so a later failure restores the old scores.
                int deleteflag = 0;

                foreach (ScoreInfo scoreInfo in list)
                {
                    parameters[0].Value = scoreInfo.Examinfo.Exid;
                    parameters[1].Value = scoreInfo.Clinfo.Clid;
                    parameters[2].Value = scoreInfo.Subinfo.Subid;
                    // A null score is stored as NULL, which is how an absent student's row carries
                    // no mark.
                    parameters[3].Value = (scoreInfo.Score != null) ? scoreInfo.Score : Convert.DBNull;
                    parameters[4].Value = scoreInfo.IsAbsent;
                    parameters[5].Value = scoreInfo.Stuinfo.Stid;

                    if (deleteflag == 0)
                    {
                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql,
                                                        parameters);
                        deleteflag++;
                    }

                    // A student marked present with no score gets no row at all, so after the
                    // delete any earlier score for them is gone. Example: three items with scores
                    // 88, null marked present, and null marked absent produce two rows, the absent
                    // one holding a NULL score.
                    if (scoreInfo.IsAbsent == (int)AbsenceEnum.no && scoreInfo.Score == null)
                    {
                        continue;
                    }

                    SQLHelper.ExecuteNonQuery(transaction,
                                                    CommandType.Text,
                                                    strsql1,
                                                    parameters);
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction!=null)
                {
                    transaction.Rollback();
                }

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
        /// 导入考生报考成绩
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool ImportExamstuScore(IList<ScoreInfo> list, out int affectedRows, out int errorcode)
        {
            // Merges imported scores into [tab_exam.score] one item at a time, inside one
            // transaction, and finds students by stcode instead of stid. An item is skipped
            // without error when its absence is unknown, the student has withdrawn, the stcode is
            // not in the given class, or the student is present with no score. Otherwise the
            // existing row is updated or a new one is inserted. On an exception everything rolls
            // back, but affectedRows keeps the count reached at that point.
            errorcode = 0;
            affectedRows = 0;

            //判断考生是否参加考试
            string strsql = @"select a.status from [tab_exam.student] a
	                                inner join [tab_student] b on a.stid=b.stid
                                    where b.stcode=@stcode
                                          and a.exid=@exid
                                          and a.clid=@clid";

            //判断该考生学号在当前班级是否存在
            string strsql1 = @"select count(*) from [tab_student] where clid=@clid and stcode=@stcode";

            //判断该考生是否已录当前科目成绩
            string strsql2 = @"select count(*) from [tab_exam.score] where exid=@exid 
                                        and subid=@subid 
                                        and stid=(select top 1 stid from [tab_student] where stcode=@stcode)";

            //拼接修改科目成绩语句
            string strsql3 = @"update [tab_exam.score] set score=@score, isabsent=@isabsent 
                                    where exid=@exid and subid=@subid 
                                    and stid=(select top 1 stid from [tab_student] where stcode=@stcode)";

            //拼接新增科目成绩语句
            string strsql4 = @"insert into [tab_exam.score] (exid, clid, subid, score, isabsent, stid)
                                values (@exid, @clid, @subid, @score, @isabsent, (select top 1 stid from [tab_student] where stcode=@stcode))";

            // All six parameters go to every check query and to both writes; each statement uses
            // only the names it contains.
            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@score", SqlDbType.Decimal),
                    new SqlParameter("@isabsent", SqlDbType.Int),
                    new SqlParameter("@stcode", SqlDbType.VarChar)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                transaction = conn.BeginTransaction();

                foreach (ScoreInfo scoreInfo in list)
                {
                    //如果缺考为空，则跳过
                    if (scoreInfo.IsAbsent == null)
                    {
                        // Items whose absence flag is null are left out before any query runs.
                        continue;
                    }

                    parameters[0].Value = scoreInfo.Examinfo.Exid;
                    parameters[1].Value = scoreInfo.Clinfo.Clid;
                    parameters[2].Value = scoreInfo.Subinfo.Subid;
                    parameters[3].Value = (scoreInfo.Score != null) ? scoreInfo.Score : Convert.DBNull;
                    parameters[4].Value = scoreInfo.IsAbsent;
                    // stcode takes the place of stid. Each query resolves it, and the writes take
                    // the first stid found for that stcode.
                    parameters[5].Value = scoreInfo.Stuinfo.Stcode;

                    //如果考生不参加考试，则跳过
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(transaction, CommandType.Text, strsql, parameters)) == 1)
                    {
                        // The status query returns null when the student has no candidate row for
                        // this exam and class, and Convert.ToInt32(null) is 0. Such a student is
                        // therefore not skipped here; only withdrawn candidates, with status 1,
                        // are.
                        continue;
                    }

                    //如果指定学号在班级不存在，则跳过
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(transaction, CommandType.Text, strsql1, parameters)) == 0)
                    {
                        // Class membership is tested against [tab_student] for the given clid, not
                        // against the exam's candidate list, so a student of the class with no
                        // candidate row can still be imported.
                        continue;
                    }

                    //如果未缺考且成绩为空，则跳过
                    if (scoreInfo.IsAbsent == (int)AbsenceEnum.no && scoreInfo.Score == null)
                    {
                        // Present with no score produces neither an insert nor an update, so an
                        // earlier score for this student stays as it was.
                        continue;
                    }

                    //如果已录过该科目
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(transaction, CommandType.Text, strsql2, parameters)) > 0)
                    {
                        // The existence check and this update match on exam, subject and student,
                        // not on class, while the insert below writes the clid given in the item.
                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql3,
                                                        parameters);
                        // affectedRows counts items, not database rows. Example: ten items where
                        // two belong to withdrawn students and one is present with no score give
                        // 7, whether each of the seven was an update or an insert.
                        affectedRows++;
                    }
                    else//如果没有录过该科目
                    {
                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql4,
                                                        parameters);
                        affectedRows++;
                    }
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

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
        /// 保存考生各题目成绩
        /// </summary>
        /// <param name="list"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool SaveExamstuQuestionScore(IList<ScoreInfo> list, out int errorcode)
        {
            // Rewrites a class's per-question scores for one subject together with the subject
            // totals derived from them. [tab_exam.question.score] and [tab_exam.score] are both
            // cleared for the first item's exam, class and subject. Each item then gets its
            // question rows and one total row.
            errorcode = 0;

            string strsql = @"delete from [tab_exam.question.score] 
                                where exid=@exid and clid=@clid and subid=@subid";

            string strsql1 = @"delete from [tab_exam.score] 
                                where exid=@exid and clid=@clid and subid=@subid";

            string strsql2 = @"insert into [tab_exam.score] (exid, clid, subid, score, isabsent, stid)
                                values (@exid, @clid, @subid, @score, @isabsent, @stid)";

            string strsql3 = @"insert into [tab_exam.question.score] (exid, clid, subid, stid, 
                                        primaryQuestionSeq, subQuestionSeq, score) values (
                                        @exid, @clid, @subid, @stid, @primaryQuestionSeq,
                                        @subQuestionSeq, @questionscore)";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@score", SqlDbType.Decimal),
                    new SqlParameter("@isabsent", SqlDbType.Int),
                    new SqlParameter("@stid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@primaryQuestionSeq", SqlDbType.Int),
                    new SqlParameter("@subQuestionSeq", SqlDbType.Int),
                    new SqlParameter("@questionscore", SqlDbType.Decimal)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                // The deletes and all inserts share one transaction; an exception, a failed
                // question insert included, undoes the whole list.
                transaction = conn.BeginTransaction();

                int deleteflag = 0;
                bool questionScoresSaved = true;

                foreach (ScoreInfo scoreInfo in list)
                {
                    parameters[0].Value = scoreInfo.Examinfo.Exid;
                    parameters[1].Value = scoreInfo.Clinfo.Clid;
                    parameters[2].Value = scoreInfo.Subinfo.Subid;
                    // @score and the three question parameters are reset to DBNull for each item,
                    // so no value from the previous student carries over.
                    parameters[3].Value = Convert.DBNull;
                    parameters[4].Value = scoreInfo.IsAbsent;
                    parameters[5].Value = scoreInfo.Stuinfo.Stid;
                    parameters[6].Value = Convert.DBNull;
                    parameters[7].Value = Convert.DBNull;
                    parameters[8].Value = Convert.DBNull;

                    // The two deletes run once, before the first student's inserts, so the list is
                    // expected to hold a single exam, class and subject, as in SaveExamstuScore.
                    // The question rows are deleted before the totals.
                    if (deleteflag == 0)
                    {
                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql,
                                                        parameters);

                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql1,
                                                        parameters);

                        deleteflag++;
                    }

                    // The total starts at 0 for each student and adds every question score.
                    // Example: question scores 4, 3.5 and 6 give a stored total of 13.5.
                    decimal score = 0m;

                    // Only a student marked not absent gets question rows; for any other IsAbsent
                    // value QsList is ignored.
                    if (scoreInfo.IsAbsent == (int)AbsenceEnum.no)
                    {
                        foreach (QuesscoreInfo quesscoreInfo in scoreInfo.QsList)
                        {
                            // A failure inside this try is passed on, so the whole list is rolled
                            // back and the save reports failure.
                            try
                            {
                                score += Convert.ToDecimal(quesscoreInfo.Score);
                                parameters[6].Value = quesscoreInfo.PrimaryQuesSeq;
                                parameters[7].Value = quesscoreInfo.SubQuesSeq;
                                parameters[8].Value = quesscoreInfo.Score;

                                SQLHelper.ExecuteNonQuery(transaction,
                                                                CommandType.Text,
                                                                strsql3,
                                                                parameters);
                            }
                            catch (Exception)
                            {
                                questionScoresSaved = false;
                                throw;
                            }
                        }
                    }

                    if (questionScoresSaved)
                    {
                        // An absent student gets a NULL total. Every other student gets the summed
                        // score, which is 0 when QsList is empty or when IsAbsent was neither no
                        // nor yes.
                        parameters[3].Value = (scoreInfo.IsAbsent == (int)AbsenceEnum.yes) ? Convert.DBNull : score;

                        SQLHelper.ExecuteNonQuery(transaction,
                                                    CommandType.Text,
                                                    strsql2,
                                                    parameters);
                    }
                    
                    questionScoresSaved = true;
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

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
        /// 导入考生各题目成绩
        /// </summary>
        /// <param name="list"></param>
        /// <param name="affectedRows"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool ImportExamstuQuestionScore(IList<ScoreInfo> list, out int affectedRows, out int errorcode)
        {
            // Performs the same rewrite as SaveExamstuQuestionScore but finds students by stcode.
            // Each insert resolves the stid with the first student found for that stcode. Unlike
            // ImportExamstuScore, it does not check that the student is a candidate, belongs to
            // the class, or has withdrawn.
            errorcode = 0;
            affectedRows = 0;

            string strsql = @"delete from [tab_exam.question.score] 
                                where exid=@exid and clid=@clid and subid=@subid";

            string strsql1 = @"delete from [tab_exam.score] 
                                where exid=@exid and clid=@clid and subid=@subid";

            string strsql2 = @"insert into [tab_exam.score] (exid, clid, subid, score, isabsent, stid)
                                values (@exid, @clid, @subid, @score, @isabsent, (select top 1 stid from [tab_student] where stcode=@stcode))";

            string strsql3 = @"insert into [tab_exam.question.score] (exid, clid, subid, stid, 
                                        primaryQuestionSeq, subQuestionSeq, score) values (
                                        @exid, @clid, @subid, (select top 1 stid from [tab_student] where stcode=@stcode), @primaryQuestionSeq,
                                        @subQuestionSeq, @questionscore)";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@score", SqlDbType.Decimal),
                    new SqlParameter("@isabsent", SqlDbType.Int),
                    new SqlParameter("@stcode", SqlDbType.VarChar),
                    new SqlParameter("@primaryQuestionSeq", SqlDbType.Int),
                    new SqlParameter("@subQuestionSeq", SqlDbType.Int),
                    new SqlParameter("@questionscore", SqlDbType.Decimal)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                transaction = conn.BeginTransaction();

                // The deletes happen once, for the first item's exam, class and subject, before
                // any insert, so items for other keys are added without their old rows being
                // cleared.
                int deleteflag = 0;
                bool questionScoresSaved = true;

                foreach (ScoreInfo scoreInfo in list)
                {
                    parameters[0].Value = scoreInfo.Examinfo.Exid;
                    parameters[1].Value = scoreInfo.Clinfo.Clid;
                    parameters[2].Value = scoreInfo.Subinfo.Subid;
                    parameters[3].Value = Convert.DBNull;
                    parameters[4].Value = scoreInfo.IsAbsent;
                    // Only the stcode is sent; each insert's subquery turns it into a stid.
                    parameters[5].Value = scoreInfo.Stuinfo.Stcode;
                    parameters[6].Value = Convert.DBNull;
                    parameters[7].Value = Convert.DBNull;
                    parameters[8].Value = Convert.DBNull;

                    if (deleteflag == 0)
                    {
                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql,
                                                        parameters);

                        SQLHelper.ExecuteNonQuery(transaction,
                                                        CommandType.Text,
                                                        strsql1,
                                                        parameters);

                        deleteflag++;
                    }

                    decimal score = 0m;

                    if (scoreInfo.IsAbsent == (int)AbsenceEnum.no)
                    {
                        foreach (QuesscoreInfo quesscoreInfo in scoreInfo.QsList)
                        {
                            try
                            {
                                score += Convert.ToDecimal(quesscoreInfo.Score);
                                parameters[6].Value = quesscoreInfo.PrimaryQuesSeq;
                                parameters[7].Value = quesscoreInfo.SubQuesSeq;
                                parameters[8].Value = quesscoreInfo.Score;

                                SQLHelper.ExecuteNonQuery(transaction,
                                                                CommandType.Text,
                                                                strsql3,
                                                                parameters);
                            }
                            catch (Exception)
                            {
                                questionScoresSaved = false;
                                throw;
                            }
                        }
                    }

                    if (questionScoresSaved)
                    {
                        // The total follows the same rule as in SaveExamstuQuestionScore: NULL for
                        // absent, otherwise the summed question scores, or 0.
                        parameters[3].Value = (scoreInfo.IsAbsent == (int)AbsenceEnum.yes) ? Convert.DBNull : score;

                        SQLHelper.ExecuteNonQuery(transaction,
                                                    CommandType.Text,
                                                    strsql2,
                                                    parameters);
                    }

                    questionScoresSaved = true;

                    // This counts every item; a failed question insert fails the whole import.
                    affectedRows++;
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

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

        #endregion

        #region 成绩计算

        /// <summary>
        /// 根据考试科目ID获取登录类型
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <param name="fullscore"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public int GetInputtypeByEsid(Guid exid, Guid subid, out decimal fullscore, out int errorcode)
        {
            // Reads the subject's input type and full score for the exam. A missing row returns 0
            // with fullscore 0 and errorcode 0. An exception returns the same zeros with errorcode
            // 1, so callers tell the two apart only by errorcode. A NULL inputtype or fullscore
            // throws inside GetInt32 or GetDecimal and takes the exception path.
            errorcode = 0;

            string strSql = "select inputtype, fullscore from [tab_exam.subject] where exid=@exid and subid=@subid";

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = subid;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                int inputtype=0;
                if (reader.Read())
                {
                    inputtype = reader.GetInt32(0);
                    // GetDecimal needs the column to be a SQL decimal or numeric; another type
                    // throws and is reported as errorcode 1.
                    fullscore = reader.GetDecimal(1);
                }
                else
                {
                    fullscore = 0m;
                }

                errorcode = 0;

                return inputtype;
            }
            catch (Exception)
            {
                errorcode = 1;
                fullscore = 0m;
                return 0;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 根据考试科目ID获取信息输入进度信息
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetScoreInputProgressByEsid(ref IList<SiProgressInfo> list, Guid exid, Guid subid, out int errorcode)
        {
            // Appends one progress row per class linked to the exam, all for a single subject.
            errorcode = 0;

            // Each count is a correlated subquery per class. 班级人数 counts every student now in the
            // class; 不参考人数 counts withdrawn candidates; 报考人数 counts joined candidates. 缺考人数 counts
            // joined candidates whose score row is marked absent, and 已录人数 counts joined
            // candidates with any score row. Example: 40 students, all candidates, with 2
            // withdrawn and 35 score rows among the rest, 3 of them absent, give 40, 2, 38, 3 and
            // 35. The inner join on tab_subject gives every class the same subject name, and an
            // unknown subid returns no rows at all.
            string strSql = @"select a.clid, c.clname, a.exid, b.exname,
                            (select COUNT(stid) from [tab_student] d where d.clid=a.clid) 班级人数,
                            (select COUNT(stid) from [tab_exam.student] e where e.exid=b.exid and e.clid=a.clid and status=1) 不参考人数,
                            (select COUNT(stid) from [tab_exam.student] f where f.exid=b.exid and f.clid=a.clid and f.status=0) 报考人数,
                            (select COUNT(exid) from [tab_exam.score] g where g.exid=b.exid and g.clid=a.clid and g.subid=@subid and g.isabsent=1 
                                and g.stid in (select stid from [tab_exam.student] where exid=g.exid and clid=g.clid and status=0)) 缺考人数,
                            (select COUNT(exid) from [tab_exam.score] h where h.exid=b.exid and h.clid=a.clid and h.subid=@subid
                                and h.stid in (select stid from [tab_exam.student] where exid=h.exid and clid=h.clid and status=0)) 已录人数,
                            i.subname
                            from [tab_exam.class] a 
                            inner join [tab_exam] b on a.exid = b.exid and b.exid=@exid
                            inner join [tab_class] c on a.clid=c.clid
                            inner join [tab_subject] i on i.subid=@subid";

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = subid;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    SiProgressInfo siProgressInfo = new SiProgressInfo();

                    siProgressInfo.Clinfo.Clid = Guid.Parse(Convert.ToString(reader[0]));
                    siProgressInfo.Clinfo.Clname = Convert.ToString(reader[1]);
                    siProgressInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(reader[2]));
                    siProgressInfo.Examinfo.Exname = Convert.ToString(reader[3]);

                    siProgressInfo.TotalNum = Convert.ToInt32(reader[4]);
                    siProgressInfo.GiveupNum = Convert.ToInt32(reader[5]); 
                    siProgressInfo.TakeinNum = Convert.ToInt32(reader[6]); 
                    siProgressInfo.AbsentNum = Convert.ToInt32(reader[7]); 
                    siProgressInfo.InputNum = Convert.ToInt32(reader[8]);

                    // Subid is copied from the argument rather than read from the row.
                    siProgressInfo.Subinfo.Subid=subid;
                    siProgressInfo.Subinfo.Subname = Convert.ToString(reader[9]);

                    list.Add(siProgressInfo);
                }

                errorcode = 0;

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 根据考试ID获取计算信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetScoreCalculateInfoByExid(ref IList<CalsubInfo> list, Guid exid, out int errorcode)
        {
            // Lists everything that can be calculated for an exam. First come the single subjects
            // in [tab_exam.subject], each with candidate count, scored count, status and last
            // calculation time. Then come the composite subject names from [tab_compositesubject],
            // with the same figures taken from the composite tables. Composite entries carry
            // Guid.Empty as Subid and 组合科目 as SubType; single subjects carry their real subid and
            // 单科.
            errorcode = 0;

            string strSql = @"select exid, exname, subid, subname from [tab_exam.subject] where exid=@exid";

            // 参考人数 counts joined candidates across the whole exam, not per subject or class. 已登分人数
            // counts every score row of the subject whatever the student's candidate status.
            string strSql1 = @"select 
                                    (select count(0) from [tab_exam.student] where exid=@exid and status=0) 参考人数,
                                    (select count(0) from [tab_exam.score] where exid=@exid and subid=@subid) 已登分人数,
                                     status, lastcaltime from [tab_exam.subject] where exid=@exid and subid=@subid";

            // Composite subjects are stored as several rows per name, so the GROUP BY reduces them
            // to one entry per exam and composite name.
            string strSql2 = @"select exid, exname, compositesubname from [tab_compositesubject] 
                                    where exid=@exid group by exid, exname, compositesubname";

            string strSql3 = @"select 
                                        (select count(0) from [tab_exam.student] where exid=@exid and status=0) 参考人数,
                                        (select count(0) from [tab_exam.compositescore] where exid=@exid and subname=@subname) 已登分人数,
                                        status, lastcaltime from [tab_compositesubject] where exid=@exid and compositesubname=@subname";

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar, 50)
			};

            SqlDataReader reader = null;
            SqlDataReader reader2 = null;
            try
            {
                parameters[0].Value = exid;
                // @subid and @subname start as DBNull and are filled per subject or per composite
                // name before the queries that use them.
                parameters[1].Value = Convert.DBNull;
                parameters[2].Value = Convert.DBNull;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    Guid subid = Guid.Parse(Convert.ToString(reader[2]));
                    string exname = Convert.ToString(reader[1]);
                    string subname=Convert.ToString(reader[3]);

                    CalsubInfo calsubInfo = new CalsubInfo();

                    calsubInfo.Examinfo.Exid = exid;
                    calsubInfo.Examinfo.Exname = exname;
                    calsubInfo.Subinfo.Subid = subid;
                    calsubInfo.Subinfo.Subname = subname;

                    parameters[1].Value = subid;

                    // A separate reader is opened for each subject while the subject list is still
                    // being read; it is closed right after its single row.
                    SqlDataReader reader1 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                    if (reader1.Read())
                    {
                        calsubInfo.SubType = "单科";
                        calsubInfo.TakeinNum = Convert.ToInt32(reader1[0]);
                        calsubInfo.InputNum = Convert.ToInt32(reader1[1]);

                        // Status and LastCalTime are assigned only when not NULL, so a subject
                        // never calculated keeps their CalsubInfo defaults.
                        if (!DBNull.Value.Equals(reader1[2]))
                        {
                            calsubInfo.Status = Convert.ToInt32(reader1[2]);
                        }

                        if (!DBNull.Value.Equals(reader1[3]))
                        {
                            calsubInfo.LastCalTime = Convert.ToDateTime(reader1[3]);
                        }
                    }
                    reader1.Close();

                    list.Add(calsubInfo);
                }

                // The composite query runs after the subject list is fully read. @subid still
                // holds the last subject's id, which this query does not use.
                reader2 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                while (reader2.Read())
                {
                    string exname = Convert.ToString(reader2[1]);
                    string compositesubname = Convert.ToString(reader2[2]);

                    CalsubInfo calsubInfo = new CalsubInfo();

                    calsubInfo.Examinfo.Exid = exid;
                    calsubInfo.Examinfo.Exname = exname;

                    calsubInfo.Subinfo.Subid = Guid.Empty;
                    calsubInfo.Subinfo.Subname = compositesubname;

                    // The composite name is the key for its figures; strSql3 reads them with
                    // @subname.
                    parameters[2].Value = compositesubname;

                    SqlDataReader reader3 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql3, parameters);
                    if (reader3.Read())
                    {
                        calsubInfo.SubType = "组合科目";
                        calsubInfo.TakeinNum = Convert.ToInt32(reader3[0]);
                        calsubInfo.InputNum = Convert.ToInt32(reader3[1]);

                        if (!DBNull.Value.Equals(reader3[2]))
                        {
                            calsubInfo.Status = Convert.ToInt32(reader3[2]);
                        }

                        if (!DBNull.Value.Equals(reader3[3]))
                        {
                            calsubInfo.LastCalTime = Convert.ToDateTime(reader3[3]);
                        }
                    }
                    reader3.Close();

                    list.Add(calsubInfo);
                }

                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (reader2 != null)
                {
                    reader2.Close();
                }
            }
        }

        /// <summary>
        /// 计算分数
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public bool CalculateSubjectScore(Guid exid, Guid subid, out int errorcode)
        {
            // Runs cp_calculatescore for one exam and subject and returns the procedure's @status
            // output as errorcode; only status 0 returns true. An exception gives errorcode 1, and
            // that includes a DBNull status, which Convert.ToInt32 cannot convert.
            errorcode = 0;

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@status", SqlDbType.Int)
			};

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand("cp_calculatescore", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                parameters[0].Value = exid;
                parameters[1].Value = subid;
                parameters[2].Direction = ParameterDirection.Output;

                cmd.Parameters.AddRange(parameters);

                cmd.ExecuteNonQuery();

                errorcode = Convert.ToInt32(parameters[2].Value);

                cmd.Parameters.Clear();

                // There is no finally block. The success path closes the connection here, and the
                // catch closes it on failure.
                conn.Close();

                return errorcode == 0;
            }
            catch(Exception)
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                errorcode = 1;
                return false;
            }
        }

        /// <summary>
        /// 计算组合科目分数
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subname"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool CalculateCompositesubjectScore(Guid exid, string subname, out int errorcode)
        {
            // Same pattern as CalculateSubjectScore, for a composite subject identified by
            // subname, through cp_CalculateCompositeScore.
            errorcode = 0;

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar, 50),
                    new SqlParameter("@status", SqlDbType.Int)
			};

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand("cp_CalculateCompositeScore", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                parameters[0].Value = exid;
                // A null subname is passed through unchanged, unlike the report methods that swap
                // null for an empty string.
                parameters[1].Value = subname;
                parameters[2].Direction = ParameterDirection.Output;

                cmd.Parameters.AddRange(parameters);

                cmd.ExecuteNonQuery();

                errorcode = Convert.ToInt32(parameters[2].Value);

                cmd.Parameters.Clear();

                conn.Close();

                return errorcode == 0;
            }
            catch (Exception)
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                errorcode = 1;
                return false;
            }
        }

        #endregion

        #region 成绩导出
        /// <summary>
        /// 根据考试科目ID获取班级考试成绩单
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="clid"></param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public DataTable GetClassScoreTableByEcsid(Guid exid, Guid clid, Guid subid)
        {
            // Returns one class's score sheet for a single subject, or null on any exception. The
            // Chinese column aliases become the DataTable column names.
            DataTable dt = null;

            // Rows come from the class's joined candidates, with scores and rankings left-joined.
            // Unscored students still appear with NULL values, and they sort first under ORDER BY
            // classrank because SQL Server orders NULL before any value in ascending order. 是否参考
            // shows 是 only for isabsent 0; a missing score row gives NULL, which falls to the ELSE
            // branch and shows 否.
            string strSql = @"select e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        f.subname 科目,
                                        --(case b.isabsent when 0 then '<font color=green>是</font>' else '<font color=red>否</font>' end) 是否参考,
		                                (case b.isabsent when 0 then '是' else '否' end) 是否参考,
                                        b.score 原始分,
		                                c.level 等级, 
                                        c.classdeviation 班离差,
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值
                                from [tab_exam.student] a
                                left join [tab_exam.score] b on a.exid=b.exid and a.clid=b.clid and a.stid=b.stid and b.subid=@subid
                                left join [tab_exam.score.extend] c on a.exid=c.exid and a.clid=c.clid and a.stid=c.stid and c.subid=@subid
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                left join [tab_subject] f on f.subid=@subid
                                where
                                a.exid=@exid
                                and a.clid=@clid
                                and a.status=0
                                order by c.classrank";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = clid;
                parameters[2].Value = subid;

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据考试科目ID获取年级考试成绩单
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public DataTable GetGradeScoreTableByEsid(Guid exid, Guid subid)
        {
            // The grade-wide version: every joined candidate of the exam, ordered by graderank.
            // Its score and ranking joins match on exam and student only, not on class.
            DataTable dt = null;

            string strSql = @"select e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        f.subname 科目,
                                        --(case b.isabsent when 0 then '<font color=green>是</font>' else '<font color=red>否</font>' end) 是否参考,
		                                (case b.isabsent when 0 then '是' else '否' end) 是否参考,
                                        b.score 原始分,
		                                c.level 等级, 
                                        c.classdeviation 班离差,
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值
                                from [tab_exam.student] a
                                left join [tab_exam.score] b on a.exid=b.exid  and a.stid=b.stid and b.subid=@subid
                                left join [tab_exam.score.extend] c on a.exid=c.exid and a.stid=c.stid and c.subid=@subid
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                left join [tab_subject] f on f.subid=@subid
                                where
                                a.exid=@exid
                                and a.status=0
                                order by c.graderank";

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = subid;

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据考试科目ID获取班级组合科目考试成绩单
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="clid"></param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public DataTable GetClassCompositescoreTableByEcsid(Guid exid, Guid clid, string subname)
        {
            // The class sheet for a composite subject. The 科目 column echoes the subname parameter,
            // scores and rankings come from the composite tables keyed by subname, and there is no
            // 是否参考 column.
            DataTable dt = null;

            string strSql = @"select e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        --(case b.isabsent when 0 then '<font color=green>是</font>' else '<font color=red>否</font>' end) 是否参考,
		                                --(case b.isabsent when 0 then '是' else '否' end) 是否参考,
                                        @subname 科目,
                                        b.score 原始分,
		                                c.level 等级,
                                        c.classdeviation 班离差, 
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值
                                from [tab_exam.student] a
                                left join [tab_exam.compositescore] b on a.exid=b.exid and a.clid=b.clid and a.stid=b.stid and b.subname=@subname
                                left join [tab_exam.compositescore.extend] c on a.exid=c.exid and a.clid=c.clid and a.stid=c.stid and c.subname=@subname
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                where
                                a.exid=@exid
                                and a.clid=@clid
                                and a.status=0
                                order by c.classrank";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar,50)
			};

            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = clid;
                parameters[2].Value = subname;

                // subname is sent as given; a null Value here would leave @subname without a
                // value.
                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据考试科目ID获取年级组合科目考试成绩单
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public DataTable GetGradeCompositescoreTableByEsid(Guid exid, string subname)
        {
            // The grade-wide composite sheet: every joined candidate of the exam, ordered by
            // graderank, with joins on exam and student only.
            DataTable dt = null;

            string strSql = @"select e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        --(case b.isabsent when 0 then '<font color=green>是</font>' else '<font color=red>否</font>' end) 是否参考,
		                                --(case b.isabsent when 0 then '是' else '否' end) 是否参考,
                                        @subname 科目,
                                        b.score 原始分,
		                                c.level 等级, 
                                        c.classdeviation 班离差,
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值
                                from [tab_exam.student] a
                                left join [tab_exam.compositescore] b on a.exid=b.exid and a.stid=b.stid and b.subname=@subname
                                left join [tab_exam.compositescore.extend] c on a.exid=c.exid and a.stid=c.stid and c.subname=@subname
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                where
                                a.exid=@exid
                                and a.status=0
                                order by c.graderank";

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar, 50)
			};

            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = subname;

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据考试ID和班级ID获取考试成绩总表
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="clidArr"></param>
        /// <returns></returns>
        public DataSet GetComplexscoreTableByEcsid(Guid exid, Guid[] clidArr, Guid[] subidArr)
        {
            // Builds a quoted, comma-separated list for the IN clauses. Example: two class ids
            // produce 'id1','id2' once the trailing comma is removed. If clidArr is empty while
            // subidArr is not, the query contains "in ()", which SQL Server rejects, and the
            // method returns null.
            StringBuilder clidStr = new StringBuilder("");
            for (int i = 0; i < clidArr.Length; i++)
            {
                clidStr.AppendFormat("'{0}',", Convert.ToString(clidArr[i]));
            }
            if (clidArr.Length > 0)
            {
                clidStr.Remove(clidStr.Length - 1, 1);
            }

            // The subject list feeds only the composite-total subquery; each table's own subject
            // columns come from @subid.
            StringBuilder subidStr = new StringBuilder("");
            for (int j = 0; j < subidArr.Length; j++)
            {
                subidStr.AppendFormat("'{0}',", Convert.ToString(subidArr[j]));
            }
            if (subidArr.Length > 0)
            {
                subidStr.Remove(subidStr.Length - 1, 1);
            }

            // The DataSet receives one table per subject, in subidArr order.
            DataSet ds = new DataSet("综合成绩报表");

            // Each table holds one subject's columns plus three composite columns that are the
            // same in every table. Subquery g adds up each student's scores over all subjects in
            // subidArr, counting a missing score as 0. It ranks that sum within the class and
            // across all selected classes with RANK, so ties share a rank and the next rank is
            // skipped. Example: totals 250, 250 and 240 in one class rank 1, 1 and 3. Rows are
            // ordered by composite grade rank, then stid.
            string strSql = @"select e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        f.subname 科目,
                                        --(case b.isabsent when 0 then '<font color=green>是</font>' else '<font color=red>否</font>' end) 是否参考,
		                                (case b.isabsent when 0 then '是' else '否' end) 是否参考,
                                        b.score 原始分,
		                                c.level 等级, 
                                        c.classdeviation 班离差,
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值,
                                        g.totalscore 组合总分, 
                                        g.compositeclassrank '组合总分班级排名',
                                        g.compositegraderank '组合总分年级排名'
                                from [tab_exam.student] a
                                left join [tab_exam.score] b on a.exid=b.exid  and a.stid=b.stid and b.subid=@subid
                                left join [tab_exam.score.extend] c on a.exid=c.exid and a.stid=c.stid and c.subid=@subid
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                left join [tab_subject] f on f.subid=@subid
                                left join (select exid, clid, stid,
                                                SUM(ISNULL(score, 0.00)) totalscore, 
                                                RANK() over(partition by clid order by SUM(ISNULL(score, 0.00)) desc) compositeclassrank,
                                                RANK() over(order by SUM(ISNULL(score, 0.00)) desc) compositegraderank
                                                from [tab_exam.score] h
                                                where h.exid = '{0}'
                                                and h.clid in ({1})
                                                and h.subid in 
                                                ({2})
                                                group by h.exid, h.clid,h.stid
                                            ) g on g.exid=a.exid and g.clid=a.clid and a.stid=g.stid
                                where
                                a.exid='{0}'
                                and a.status=0
                                and a.clid in ({1})
                                order by g.compositegraderank, a.stid";

            // exid and the two id lists are written into the text once. @exid and @subid stay
            // parameters for each subject's run.
            strSql = string.Format(strSql, exid, clidStr.ToString(), subidStr.ToString());

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                for (int i = 0; i < subidArr.Length; i++)
                {
                    DataTable dt = new DataTable(Convert.ToString(subidArr[i]));

                    parameters[0].Value = exid;
                    parameters[1].Value = subidArr[i];

                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                    // The subname property is added, through a SubDAL lookup, only to tables that
                    // have rows. Empty tables are still added to the DataSet, just without it.
                    if (dt.Rows.Count > 0)
                    {
                        dt.ExtendedProperties.Add("subname", new SubDAL().GetSubById(subidArr[i]).Subname);
                    }

                    ds.Tables.Add(dt);
                }
                
                return ds;
            }
            catch (Exception)
            {
                // On an exception null is returned and the partly filled DataSet is dropped.
                return null;
            }
        }

        /// <summary>
        /// 根据考试科目ID取全部更多信息
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public DataTable GetExamSubjectAnalysisTableByEcsid(Guid ayid, Guid exid, Guid[] clidArr, Guid subid, ref DataSet ds)
        {
            // Returns the basic KPI table for one subject across the chosen classes and, as a side
            // effect, appends one score-interval table per class to the caller's DataSet. A clid
            // equal to Guid.Empty is labelled 全年级 in the interval tables. In the basic table, any
            // row whose class has no name in tab_class gets the same label.
            DataTable dt = null;

            StringBuilder clidstr = new StringBuilder("");
            foreach (Guid clid in clidArr)
            {
                clidstr.AppendFormat("'{0}',", Convert.ToString(clid));
            }
            if (clidArr.Length > 0)
            {
                clidstr.Remove(clidstr.Length - 1, 1);
            }

            // The teacher join takes the assignment for the same class and subject in academic
            // year ayid. Two teachers recorded for one class and subject would repeat that class's
            // row.
            string strSql = @"select 
                                    a.clid clid,
	                                case when b.clname is null then '全年级' else b.clname end 班级名称,
	                                c.subname 科目,
	                                --'(' + e.tccode + ')' + e.tcname 任课教师,
                                    e.tcname 任课教师,
	                                a.takeinnum 应考人数,
	                                a.actualnum 实考人数,
	                                a.absentnum 缺考人数,
	                                a.avgscore 平均分,
	                                a.maxscore 最高分,
	                                a.minscore 最低分,
	                                a.passrate 及格率,
	                                a.graderank 年级排名,
	                                a.exceedclassavgrate 超班级均分率,
	                                a.exceedgradeavgrate 超年级均分率,
                                    g.firstbatchline 第一批有效分,
                                    a.firstbatchnum 第一批有效数,
                                    g.secondbatchline 第二批有效分,
                                    a.secondbatchnum 第二批有效数,
                                    g.threebatchline 第三批有效分,
                                    a.threebatchnum 第三批有效数,
	                                a.s2 方差,
	                                a.s 标准差,
	                                a.v 差异系数,
	                                a.topavgscore 高分组平均分,
	                                a.bottomavgscore 低分组平均分,
	                                a.excellentnum 优秀人数,
	                                a.excellentrate 优秀率,
	                                a.goodnum 良好人数,
	                                a.goodrate 良好率,
	                                a.normalnum 中等人数,
	                                a.normalrate 中等率,
	                                a.poornum 较差人数,
	                                a.poorrate 较差率,
	                                a.badnum 极差人数,
	                                a.badrate 极差率,
	                                a.[0-25num] '0-25人数',
	                                a.[0-25rate] '0-25比例',
	                                a.[25-50num] '25-50人数',
	                                a.[25-50rate] '25-50比例',
	                                a.[50-75num] '50-75人数',
	                                a.[50-75rate] '50-75比例',
	                                a.[75-100num] '75-100人数',
	                                a.[75-100rate] '75-100比例'
                                from [tab_exam.subject.class.basickpi] a
                                left join [tab_class] b on a.clid=b.clid
                                left join [tab_subject] c on a.subid=c.subid
                                left join [tab_class.subject.teacher] d on a.clid=d.clid and a.subid=d.subid and ayid='{3}'
                                left join [tab_teacher] e on d.tcid=e.tcid
                                left join [tab_exam.subject] g on a.exid=g.exid and a.subid=g.subid
                                where a.exid='{0}'
                                and a.clid in ({1})
                                and a.subid='{2}'";

            // Format slots: {0} exid, {1} class list, {2} subid, {3} ayid.
            strSql = string.Format(strSql, exid, clidstr.ToString(), subid, ayid);

            // Interval rows are ordered by the interval's seq, highest first.
            string strSql1 = @"select * from [tab_exam.subject.class.inkpi] a
                                        inner join [tab_scoreinterval] b
                                        on a.inid=b.inid 
                                        where a.exid=@exid
                                        and a.clid=@clid
                                        and a.subid=@subid
                                        order by b.seq desc";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                parameters[0].Value = exid;
                parameters[2].Value = subid;

                foreach (Guid clid in clidArr)
                {
                    parameters[1].Value = clid;

                    DataTable dt1 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);

                    // Each interval table carries its class id and display name as extended
                    // properties. ClDAL is queried once per class other than Guid.Empty.
                    dt1.ExtendedProperties["clid"] = clid;

                    if (Guid.Empty.Equals(clid))
                    {
                        dt1.ExtendedProperties["clname"] = "全年级";
                    }
                    else
                    {
                        dt1.ExtendedProperties["clname"] = new ClDAL().GetClassNameById(clid);
                    }
                    
 
                    // Tables are appended to the caller's DataSet, which is not cleared first.
                    ds.Tables.Add(dt1);
                }

                // The basic table is fetched after the loop with no parameters, since all its
                // values were written into the text.
                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql);
                
                return dt;
            }
            catch (Exception)
            {
                // On an exception null is returned, but interval tables already added stay in ds.
                return null;
            }
        }

        /// <summary>
        /// 根据考试科目ID取全部更多信息
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public DataTable GetExamCompositesubAnalysisTableByEcsid(Guid ayid, Guid exid, Guid[] clidArr, string subname,ref DataSet ds)
        {
            // The composite-subject version of GetExamSubjectAnalysisTableByEcsid: interval tables
            // per class are appended to ds, and the basic KPI table is returned, or null on an
            // exception.
            DataTable dt = null;

            StringBuilder clidstr = new StringBuilder("");
            foreach (Guid clid in clidArr)
            {
                clidstr.AppendFormat("'{0}',", Convert.ToString(clid));
            }
            if (clidArr.Length > 0)
            {
                clidstr.Remove(clidstr.Length - 1, 1);
            }

            // The batch lines come from a distinct list of the composite's rows for this exam.
            // Differing lines stored under the same composite name would repeat the class row.
            string strSql = @"select 
                                    a.clid clid,
	                                case when b.clname is null then '全年级' else b.clname end 班级名称,
	                                c.compositesubname 科目,
                                    e.tcname 班主任,
	                                a.avgscore 平均分,
	                                a.maxscore 最高分,
	                                a.minscore 最低分,
	                                a.passrate 及格率,
	                                a.graderank 年级排名,
	                                a.exceedclassavgrate 超班级均分率,
	                                a.exceedgradeavgrate 超年级均分率,
                                    g.firstbatchline 第一批有效分,
                                    a.firstbatchnum 第一批有效数,
                                    g.secondbatchline 第二批有效分,
                                    a.secondbatchnum 第二批有效数,
                                    g.threebatchline 第三批有效分,
                                    a.threebatchnum 第三批有效数,
	                                a.topavgscore 高分组平均分,
	                                a.bottomavgscore 低分组平均分,
	                                a.excellentnum 优秀人数,
	                                a.excellentrate 优秀率,
	                                a.goodnum 良好人数,
	                                a.goodrate 良好率,
	                                a.normalnum 中等人数,
	                                a.normalrate 中等率,
	                                a.poornum 较差人数,
	                                a.poorrate 较差率,
	                                a.badnum 极差人数,
	                                a.badrate 极差率,
	                                a.[0-25num] '0-25人数',
	                                a.[0-25rate] '0-25比例',
	                                a.[25-50num] '25-50人数',
	                                a.[25-50rate] '25-50比例',
	                                a.[50-75num] '50-75人数',
	                                a.[50-75rate] '50-75比例',
	                                a.[75-100num] '75-100人数',
	                                a.[75-100rate] '75-100比例'
                                from [tab_exam.compositesubject.class.basickpi] a
                                left join [tab_class] b on a.clid=b.clid
                                left join (select distinct compositesubname from [tab_compositesubject] where exid='{0}' ) c on a.subname=c.compositesubname
                                left join [tab_class.subject.teacher] d on a.clid=d.clid and d.subid='00000000-0000-0000-0000-000000000000' and ayid='{2}'
                                left join [tab_teacher] e on d.tcid=e.tcid
                                left join (select distinct compositesubname, exid,
                                firstbatchline, secondbatchline, threebatchline from [tab_compositesubject] where exid='{0}') g on a.exid=g.exid and a.subname=g.compositesubname
                                where a.exid='{0}'
                                and a.clid in ({1})
                                and a.subname=@subname";

            // Format slots: {0} exid, {1} class list, {2} ayid; subname stays a parameter.
            strSql = string.Format(strSql, exid, clidstr.ToString(), ayid);

            string strSql1 = @"select * from [tab_exam.compositesubject.class.inkpi] a
                                        inner join [tab_scoreinterval] b on a.inid=b.inid
                                        where a.exid=@exid
                                        and a.clid=@clid
                                        and a.subname=@subname
                                        order by b.seq desc";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar,50)
			};

            // The final query gets its own @subname parameter, with null sent as an empty string.
            // Inside the loop, the array's @subname receives subname unchanged.
            SqlParameter subnameParameter = new SqlParameter("@subname", SqlDbType.VarChar, 50);
            subnameParameter.Value = (subname != null) ? subname : "";

            try
            {
                parameters[0].Value = exid;
                parameters[2].Value = subname;

                foreach (Guid clid in clidArr)
                {
                    parameters[1].Value = clid;

                    DataTable dt1 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);

                    dt1.ExtendedProperties["clid"] = clid;

                    dt1.ExtendedProperties["clname"] = Guid.Empty.Equals(clid) ? "全年级" : new ClDAL().GetClassNameById(clid);
                    ds.Tables.Add(dt1);
                }

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, subnameParameter);

                return dt;
            }
            catch (Exception)
            {
                return null;
            }
        }
        
        #endregion

        #region 成绩分析

        /// <summary>
        /// 根据考试ID数组取学生列表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exidArr"></param>
        /// <returns></returns>
        public bool GetExamstudentByEcids(ref IList<StuInfo> list, Guid[] exidArr, string clid)
        {
            // Same quoted id list as the other report methods. An empty exidArr produces "in ()",
            // which fails, and the method returns false.
            StringBuilder exidstr = new StringBuilder("");
            foreach(Guid exid in exidArr)
            {
                exidstr.AppendFormat("'{0}',",Convert.ToString(exid));
            }
            if (exidArr.Length > 0)
            {
                exidstr.Remove(exidstr.Length - 1, 1);
            }

            string strSql1 = @"select stid, stcode, stname from [tab_student]
                                    where stid in
                                    (
	                                    select stid from [tab_exam.student]
	                                    where
		                                    exid in ({0})
		                                    and clid like '%' + @clid + '%'
		                                    and [status]=0
	                                    group by stid
	                                    {1}
                                    )";

            // With more than one exam, HAVING count(0)>1 keeps students with more than one joined
            // row among the chosen exams. Example: with three exams, a student joined in two is
            // kept, while one joined in only one is dropped. With a single exam no HAVING is added
            // and every joined student is returned.
            strSql1 = string.Format(strSql1, exidstr.ToString(),exidArr.Length> 1? "having count(0)>1": "");

            SqlParameter parameter = new SqlParameter("@clid", SqlDbType.VarChar);
            // A null clid becomes an empty string, so the LIKE matches every class.
            parameter.Value = (clid != null) ? clid : "";

            SqlDataReader reader = null;
            try
            {
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameter);
                while (reader.Read())
                {
                    StuInfo stuInfo = new StuInfo();
                    stuInfo.Stid = Guid.Parse(Convert.ToString(reader[0]));
                    // stcode and stname are read with GetString, so a NULL in either throws and
                    // the method returns false, keeping the students already added.
                    stuInfo.Stcode = reader.GetString(1);
                    stuInfo.Stname = reader.GetString(2);

                    list.Add(stuInfo);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 学生学业水平跟踪分析（单科）
        /// </summary>
        /// <param name="exidArr">结果排序考试ID</param>
        /// <param name="stidArr">学生ID</param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public bool GetStudentTrackingAnalysisTable(Guid[] exidArr,Guid[] stidArr,Guid subid,ref DataSet ds)
        {
            // Builds one table per exam in exidArr, in that order, each holding the chosen
            // students' results for one subject. Every table carries the exam's name and start
            // date as extended properties.
            StringBuilder stidstr = new StringBuilder("");
            foreach (Guid stid in stidArr)
            {
                stidstr.AppendFormat("'{0}',",Convert.ToString(stid));
            }
            if (stidArr.Length > 0)
            {
                stidstr.Remove(stidstr.Length - 1, 1);
            }

            // Only joined candidates appear, so a student who withdrew from an exam is missing
            // from that exam's table. Unscored students appear with NULL score columns.
            string strSql = @"select a.stid,
                                        e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        f.subname 科目,
                                        --(case b.isabsent when 0 then '<font color=green>是</font>' else '<font color=red>否</font>' end) 是否参考,
		                                (case b.isabsent when 0 then '是' else '否' end) 是否参考,
                                        b.score 原始分,
		                                c.level 等级, 
                                        c.classdeviation 班离差,
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值
                                from [tab_exam.student] a
                                left join [tab_exam.score] b on a.exid=b.exid and a.clid=b.clid and a.stid=b.stid and b.subid=@subid
                                left join [tab_exam.score.extend] c on a.exid=c.exid and a.clid=c.clid and a.stid=c.stid and c.subid=@subid
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                left join [tab_subject] f on f.subid=@subid
                                where
                                a.exid=@exid
                                and a.status=0
                                and a.stid in ({0})
                                order by c.graderank";

            strSql = string.Format(strSql, stidstr.ToString());

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                foreach (Guid exid in exidArr)
                {
                    Entity.ExamInfo examInfo=new Entity.ExamInfo();
                    // GetExamById's result is not checked. For an unknown exid, examInfo keeps its
                    // defaults and the table is still added with them.
                    new ExamDAL().GetExamById(exid, ref examInfo);

                    DataTable dt = null;

                    parameters[0].Value = exid;
                    parameters[1].Value = subid;

                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                    dt.ExtendedProperties["exname"] = examInfo.Exname;
                    // The date property is the start date written as eight digits: year, month,
                    // day.
                    dt.ExtendedProperties["date"] = Convert.ToDateTime(examInfo.Exsdate).ToString("yyyyMMdd");

                    ds.Tables.Add(dt);
                }
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 学生学业水平跟踪分析（组合科目）
        /// </summary>
        /// <param name="exidArr"></param>
        /// <param name="stidArr"></param>
        /// <param name="subname"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool GetStudentCompositeTrackingAnalysisTable(Guid[] exidArr, Guid[] stidArr, string subname, ref DataSet ds)
        {
            // The composite-subject version, keyed by subname, with the same per-exam tables and
            // extended properties.
            StringBuilder stidstr = new StringBuilder("");
            foreach (Guid stid in stidArr)
            {
                stidstr.AppendFormat("'{0}',", Convert.ToString(stid));
            }
            if (stidArr.Length > 0)
            {
                stidstr.Remove(stidstr.Length - 1, 1);
            }

            // Subquery f only supplies the 科目 value; it lists composite names from every exam and
            // keeps the one equal to subname.
            string strSql = @"select a.stid,
                                        e.clname 班级名称,
                                        d.stcode 学号, 
		                                d.stname 姓名, 
		                                d.sex 性别, 
                                        f.compositesubname 科目,
                                        b.score 原始分,
		                                c.level 等级, 
                                        c.classdeviation 班离差,
		                                c.classZscore 班级标准分, 
		                                c.classTscore 班级T分,
		                                c.classpercentilerank 班级百分等级, 
		                                c.classrank 班级排名,
		                                c.classavgratio 班级均分比值,
                                        c.gradedeviation 校离差,
		                                c.gradeZscore 年级标准分,
		                                c.gradeTscore 年级T分,
		                                c.gradepercentilerank 年级百分等级,
		                                c.graderank 年级排名,
		                                c.gradeavgratio 年级均分比值
                                from [tab_exam.student] a
                                left join [tab_exam.compositescore] b on a.exid=b.exid and a.clid=b.clid and a.stid=b.stid and b.subname=@subname
                                left join [tab_exam.compositescore.extend] c on a.exid=c.exid and a.clid=c.clid and a.stid=c.stid and c.subname=@subname
                                left join [tab_student] d on a.stid=d.stid
                                left join [tab_class] e on a.clid=e.clid
                                left join (select distinct compositesubname from tab_compositesubject) f on f.compositesubname=@subname
                                where
                                a.exid=@exid
                                and a.status=0
                                and a.stid in ({0})
                                order by c.graderank";

            strSql = string.Format(strSql, stidstr.ToString());

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar,50)
			};

            try
            {
                foreach (Guid exid in exidArr)
                {
                    Entity.ExamInfo examInfo = new Entity.ExamInfo();
                    new ExamDAL().GetExamById(exid, ref examInfo);

                    DataTable dt = null;

                    parameters[0].Value = exid;
                    parameters[1].Value = subname;

                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                    dt.ExtendedProperties["exname"] = examInfo.Exname;
                    dt.ExtendedProperties["date"] = Convert.ToDateTime(examInfo.Exsdate).ToString("yyyyMMdd");

                    ds.Tables.Add(dt);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 班级学业水平跟踪分析（单科）
        /// </summary>
        /// <param name="exidArr">结果排序考试ID</param>
        /// <param name="clidArr">班级ID</param>
        /// <param name="subid"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool GetClassTrackingAnalysisTable(Guid ayid, Guid[] exidArr, Guid[] clidArr, Guid subid, ref DataSet ds)
        {
            // Builds one table per exam in exidArr of the chosen classes' basic KPI rows for a
            // subject, with the exam name and date as extended properties.
            StringBuilder clidstr = new StringBuilder("");
            foreach (Guid clid in clidArr)
            {
                clidstr.AppendFormat("'{0}',", Convert.ToString(clid));
            }
            if (clidArr.Length > 0)
            {
                clidstr.Remove(clidstr.Length - 1, 1);
            }

            // The teacher column joins tccode in brackets before tcname with '+'. Under SQL
            // Server's default NULL handling, a NULL in either part makes the whole column NULL.
            string strSql = @"select 
                                    a.clid clid,
	                                b.clname 班级名称,
	                                c.subname 科目,
	                                '(' + e.tccode + ')' + e.tcname 任课教师,
	                                a.takeinnum 应考人数,
	                                a.actualnum 实考人数,
	                                a.absentnum 缺考人数,
	                                a.avgscore 平均分,
	                                a.maxscore 最高分,
	                                a.minscore 最低分,
	                                a.passrate 及格率,
	                                a.graderank 年级排名,
	                                a.exceedclassavgrate 超班级均分率,
	                                a.exceedgradeavgrate 超年级均分率,
	                                a.s2 方差,
	                                a.s 标准差,
	                                a.v 差异系数,
	                                a.topavgscore 高分组平均分,
	                                a.bottomavgscore 低分组平均分,
	                                a.excellentnum 优秀人数,
	                                a.excellentrate 优秀率,
	                                a.goodnum 良好人数,
	                                a.goodrate 良好率,
	                                a.normalnum 中等人数,
	                                a.normalrate 中等率,
	                                a.poornum 较差人数,
	                                a.poorrate 较差率,
	                                a.badnum 极差人数,
	                                a.badrate 极差率,
	                                a.[0-25num] '0-25人数',
	                                a.[0-25rate] '0-25比例',
	                                a.[25-50num] '25-50人数',
	                                a.[25-50rate] '25-50比例',
	                                a.[50-75num] '50-75人数',
	                                a.[50-75rate] '50-75比例',
	                                a.[75-100num] '75-100人数',
	                                a.[75-100rate] '75-100比例'
                                from [tab_exam.subject.class.basickpi] a
                                left join [tab_class] b on a.clid=b.clid
                                left join [tab_subject] c on a.subid=c.subid
                                left join [tab_class.subject.teacher] d on a.clid=d.clid and a.subid=d.subid and ayid='{0}'
                                left join [tab_teacher] e on d.tcid=e.tcid
                                where a.exid=@exid
                                and a.clid in ({1})
                                and a.subid='{2}'";

            // Format slots: {0} ayid, {1} class list, {2} subid; only @exid changes per exam.
            strSql = string.Format(strSql, ayid, clidstr.ToString(),subid);

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                foreach (Guid exid in exidArr)
                {
                    Entity.ExamInfo examInfo = new Entity.ExamInfo();
                    new ExamDAL().GetExamById(exid, ref examInfo);

                    DataTable dt = null;

                    parameters[0].Value = exid;

                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                    dt.ExtendedProperties["exname"] = examInfo.Exname;
                    dt.ExtendedProperties["date"] = Convert.ToDateTime(examInfo.Exsdate).ToString("yyyyMMdd");

                    ds.Tables.Add(dt);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 班级学业水平跟踪分析（组合科目）
        /// </summary>
        /// <param name="exidArr"></param>
        /// <param name="clidArr"></param>
        /// <param name="subname"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool GetClassCompositeTrackingAnalysisTable(Guid ayid, Guid[] exidArr, Guid[] clidArr, string subname, ref DataSet ds)
        {
            // The composite version for classes; a null subname is sent as an empty string.
            StringBuilder clidstr = new StringBuilder("");
            foreach (Guid clid in clidArr)
            {
                clidstr.AppendFormat("'{0}',", Convert.ToString(clid));
            }
            if (clidArr.Length > 0)
            {
                clidstr.Remove(clidstr.Length - 1, 1);
            }

            string strSql = @"select 
                                    a.clid clid,
	                                b.clname 班级名称,
	                                a.subname 科目,
	                                a.avgscore 平均分,
	                                a.maxscore 最高分,
	                                a.minscore 最低分,
	                                a.passrate 及格率,
	                                a.graderank 年级排名,
	                                a.exceedclassavgrate 超班级均分率,
	                                a.exceedgradeavgrate 超年级均分率,
	                                a.topavgscore 高分组平均分,
	                                a.bottomavgscore 低分组平均分,
	                                a.excellentnum 优秀人数,
	                                a.excellentrate 优秀率,
	                                a.goodnum 良好人数,
	                                a.goodrate 良好率,
	                                a.normalnum 中等人数,
	                                a.normalrate 中等率,
	                                a.poornum 较差人数,
	                                a.poorrate 较差率,
	                                a.badnum 极差人数,
	                                a.badrate 极差率,
	                                a.[0-25num] '0-25人数',
	                                a.[0-25rate] '0-25比例',
	                                a.[25-50num] '25-50人数',
	                                a.[25-50rate] '25-50比例',
	                                a.[50-75num] '50-75人数',
	                                a.[50-75rate] '50-75比例',
	                                a.[75-100num] '75-100人数',
	                                a.[75-100rate] '75-100比例'
                                from [tab_exam.compositesubject.class.basickpi] a
                                left join [tab_class] b on a.clid=b.clid
                                where a.exid=@exid
                                and a.clid in ({0})
                                and a.subname=@subname";

            // Only the class list is written into the text; exid and subname stay parameters.
            strSql = string.Format(strSql, clidstr.ToString());

            SqlParameter[] parameters = {
			        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar, 50)
			};

            try
            {
                foreach (Guid exid in exidArr)
                {
                    Entity.ExamInfo examInfo = new Entity.ExamInfo();
                    new ExamDAL().GetExamById(exid, ref examInfo);

                    DataTable dt = null;

                    parameters[0].Value = exid;
                    parameters[1].Value = (subname != null) ? subname : "";

                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                    dt.ExtendedProperties["exname"] = examInfo.Exname;
                    dt.ExtendedProperties["date"] = Convert.ToDateTime(examInfo.Exsdate).ToString("yyyyMMdd");

                    ds.Tables.Add(dt);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 校内班次变化分析
        /// </summary>
        /// <param name="refexid">参照考试</param>
        /// <param name="curexid">当前考试</param>
        /// <param name="stidArr">学生Id数组</param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public bool GetExamSubjectStudentRankAndPercentileChangeAnalysisTable(Guid refexid, Guid curexid, Guid[] stidArr, Guid subid, ref DataTable dt)
        {
            // Compares two exams for the chosen students in one subject and returns a single table
            // through dt. The reference and current exam names and dates are stored as its
            // extended properties.
            StringBuilder stidstr = new StringBuilder("");
            foreach (Guid stid in stidArr)
            {
                stidstr.AppendFormat("'{0}',", Convert.ToString(stid));
            }
            if (stidArr.Length > 0)
            {
                stidstr.Remove(stidstr.Length - 1, 1);
            }

            // The self-join pairs a student's rows from the reference and current exams only when
            // class and subject match. A student who changed class, or who lacks a row in either
            // exam, is left out. Rank progress is reference minus current, so a positive value
            // means a better place: class rank 12 then 7 gives 5. Percentile progress is current
            // minus reference: 60 then 72 gives 12.
            string strSql = @"select 
                                    e.stid stid,
                                    f.clname 班级名称,
                                    e.stcode 学号,
                                    e.stname 姓名,
                                    c.exname 参照考试,
                                    d.exname 当前考试,
                                    a.classrank 参照班名次, 
                                    b.classrank 当前班名次, 
                                    (a.classrank-b.classrank) 班进步名次,
                                    a.graderank 参照校名次, 
                                    b.graderank 当前校名次, 
                                    (a.graderank-b.graderank) 校进步名次,
                                    a.classpercentilerank 参照班百分等级, 
                                    b.classpercentilerank 当前班百分等级,
                                    (b.classpercentilerank-a.classpercentilerank) 班进步量,
                                    a.gradepercentilerank 参照年级百分等级, 
                                    b.gradepercentilerank 当前年级百分等级,
                                    (b.gradepercentilerank-a.gradepercentilerank) 校进步量
                                    from [tab_exam.score.extend] a 
                                    inner join [tab_exam.score.extend] b
                                    on a.clid=b.clid and a.subid=b.subid
                                    and a.stid=b.stid
                                    left join [tab_exam] c on a.exid=c.exid
                                    left join [tab_exam] d on b.exid=d.exid
                                    left join [tab_student] e on a.stid=e.stid
                                    left join [tab_class] f on a.clid=f.clid
                                    where 
                                    a.exid=@refexid 
                                    and b.exid=@curexid
                                    and a.subid=@subid
                                    and e.stid in ({0})";

            strSql = string.Format(strSql, stidstr.ToString());

            SqlParameter[] parameters = {
			        new SqlParameter("@refexid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@curexid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                Entity.ExamInfo refexamInfo = new Entity.ExamInfo();
                // Both exams are looked up only for the names and dates stored on the table after
                // the query.
                new ExamDAL().GetExamById(refexid, ref refexamInfo);

                Entity.ExamInfo curexamInfo = new Entity.ExamInfo();
                new ExamDAL().GetExamById(curexid, ref curexamInfo);

                parameters[0].Value = refexid;
                parameters[1].Value = curexid;
                parameters[2].Value = subid;

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                dt.ExtendedProperties["refexname"] = refexamInfo.Exname;
                dt.ExtendedProperties["refdate"] = Convert.ToDateTime(refexamInfo.Exsdate).ToString("yyyyMMdd");
                dt.ExtendedProperties["curexname"] = curexamInfo.Exname;
                dt.ExtendedProperties["curdate"] = Convert.ToDateTime(curexamInfo.Exsdate).ToString("yyyyMMdd");

                return true;
            }
            catch (Exception)
            {
                // dt is set to null on failure, replacing whatever the caller passed in.
                dt = null;

                return false;
            }
        }

        /// <summary>
        /// 校内班次变化分析
        /// </summary>
        /// <param name="refexid">参照考试</param>
        /// <param name="curexid">当前考试</param>
        /// <param name="stidArr">学生Id数组</param>
        /// <param name="subname"></param>
        /// <returns></returns>
        public bool GetExamCompositeSubjectStudentRankAndPercentileChangeAnalysisTable(Guid refexid, Guid curexid, Guid[] stidArr, string subname, ref DataTable dt)
        {
            // The composite-subject version of the rank change comparison, pairing rows by class
            // and composite name.
            StringBuilder stidstr = new StringBuilder("");
            foreach (Guid stid in stidArr)
            {
                stidstr.AppendFormat("'{0}',", Convert.ToString(stid));
            }
            if (stidArr.Length > 0)
            {
                stidstr.Remove(stidstr.Length - 1, 1);
            }

            string strSql = @"select 
                                    e.stid stid,
                                    f.clname 班级名称,
                                    e.stcode 学号,
                                    e.stname 姓名,
                                    c.exname 参照考试,
                                    d.exname 当前考试,
                                    a.classrank 参照班名次, 
                                    b.classrank 当前班名次, 
                                    (a.classrank-b.classrank) 班进步名次,
                                    a.graderank 参照校名次, 
                                    b.graderank 当前校名次, 
                                    (a.graderank-b.graderank) 校进步名次,
                                    a.classpercentilerank 参照班百分等级, 
                                    b.classpercentilerank 当前班百分等级,
                                    (b.classpercentilerank-a.classpercentilerank) 班进步量,
                                    a.gradepercentilerank 参照年级百分等级, 
                                    b.gradepercentilerank 当前年级百分等级,
                                    (b.gradepercentilerank-a.gradepercentilerank) 校进步量
                                    from [tab_exam.compositescore.extend] a 
                                    inner join [tab_exam.compositescore.extend] b
                                    on a.clid=b.clid and a.subname=b.subname
                                    and a.stid=b.stid
                                    left join [tab_exam] c on a.exid=c.exid
                                    left join [tab_exam] d on b.exid=d.exid
                                    left join [tab_student] e on a.stid=e.stid
                                    left join [tab_class] f on a.clid=f.clid
                                    where 
                                    a.exid=@refexid 
                                    and b.exid=@curexid
                                    and a.subname=@subname
                                    and e.stid in ({0})";

            strSql = string.Format(strSql, stidstr.ToString());

            SqlParameter[] parameters = {
			        new SqlParameter("@refexid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@curexid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar,50)
			};

            try
            {
                Entity.ExamInfo refexamInfo = new Entity.ExamInfo();
                new ExamDAL().GetExamById(refexid, ref refexamInfo);

                Entity.ExamInfo curexamInfo = new Entity.ExamInfo();
                new ExamDAL().GetExamById(curexid, ref curexamInfo);

                parameters[0].Value = refexid;
                parameters[1].Value = curexid;
                parameters[2].Value = subname;

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                dt.ExtendedProperties["refexname"] = refexamInfo.Exname;
                dt.ExtendedProperties["refdate"] = Convert.ToDateTime(refexamInfo.Exsdate).ToString("yyyyMMdd");
                dt.ExtendedProperties["curexname"] = curexamInfo.Exname;
                dt.ExtendedProperties["curdate"] = Convert.ToDateTime(curexamInfo.Exsdate).ToString("yyyyMMdd");

                return true;
            }
            catch (Exception)
            {
                dt = null;

                return false;
            }
        }


        /// <summary>
        /// 获取某班某几个学生各科原始分和标准分
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="clid"></param>
        /// <param name="stidArr"></param>
        /// <param name="subidArr"></param>
        /// <param name="ds1"></param>
        /// <param name="ds2"></param>
        /// <param name="ds3"></param>
        /// <returns></returns>
        public bool GetExamSomeStudentsAllSubjectsScore(Guid exid, Guid clid, Guid[] stidArr, Guid[] subidArr, ref DataSet ds1,ref DataSet ds2, ref DataSet ds3)
        {
            // For each subject it adds three tables. ds1 gets the class's average from the basic
            // KPI table, ds2 the average row stored under the fixed class id written into strSql2,
            // and ds3 each chosen student's raw score and class T score. Every table carries subid
            // and subname. Exceptions are rethrown to the caller, so this method never returns
            // false.
            StringBuilder stidstr = new StringBuilder("");
            foreach (Guid stid in stidArr)
            {
                stidstr.AppendFormat("'{0}',", Convert.ToString(stid));
            }
            if (stidArr.Length > 0)
            {
                stidstr.Remove(stidstr.Length - 1, 1);
            }

            // The score and T-score subqueries are already limited to this exam, class and
            // subject, so their left joins add at most the rows for the selected subject to each
            // candidate.
            string strSql = @"select 
                                    a.stid,
	                                d.stcode,
	                                d.stname,
	                                b.score,
	                                c.classTscore
                                    from [tab_exam.student] a
                                    left join (
				                                    select * from [tab_exam.score] 
				                                    where exid='{0}' and clid='{1}' and subid=@subid
			                                    ) b
			                                    on a.stid=b.stid
                                    left join (
				                                    select * from [tab_exam.score.extend] 
				                                    where exid='{0}' and clid='{1}' and subid=@subid) c
			                                    on a.stid=c.stid
                                    left join [tab_student] d on a.stid=d.stid
                                    where a.stid in ({2}) 
	                                    and a.exid='{0}' 
	                                    and a.clid='{1}'";

            string strSql1 = @"select 
	                                    a.clid,
	                                    b.clname,
	                                    a.avgscore
                                     from [tab_exam.subject.class.basickpi] a
                                     left join [tab_class] b on a.clid=b.clid
                                    where a.exid='{0}'
                                        and a.subid=@subid
	                                    and a.clid = '{1}'";

            string strSql2 = @"select 
	                                    a.clid,
	                                    b.clname,
	                                    a.avgscore
                                    from [tab_exam.subject.class.basickpi] a
                                    left join [tab_class] b on a.clid=b.clid
                                    where a.exid='{0}'
                                    and a.subid=@subid
	                                and a.clid='00000000-0000-0000-0000-000000000000'";

            // The exam and class ids are written into the text once; only @subid changes per
            // subject.
            strSql = string.Format(strSql, Convert.ToString(exid), Convert.ToString(clid),stidstr.ToString());
            strSql1 = string.Format(strSql1, Convert.ToString(exid), Convert.ToString(clid));
            strSql2 = string.Format(strSql2, Convert.ToString(exid));

            SqlParameter[] parameters = {
					new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                foreach (Guid subid in subidArr)
                {
                    parameters[0].Value = subid;

                    DataTable dt1 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                    dt1.ExtendedProperties["subid"] = subid;
                    // SubDAL is called once per table, three times for each subject, for the same
                    // name.
                    dt1.ExtendedProperties["subname"] = new SubDAL().GetSubById(subid).Subname;
                    ds1.Tables.Add(dt1);

                    DataTable dt2 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                    dt2.ExtendedProperties["subid"] = subid;
                    dt2.ExtendedProperties["subname"] = new SubDAL().GetSubById(subid).Subname;
                    ds2.Tables.Add(dt2);

                    DataTable dt3 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                    dt3.ExtendedProperties["subid"] = subid;
                    dt3.ExtendedProperties["subname"] = new SubDAL().GetSubById(subid).Subname;
                    ds3.Tables.Add(dt3);
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 获取某次考试中一些班级对比各科平均分表
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="clidArr"></param>
        /// <param name="subidArr"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool GetExamSomeClassesAllSubjectsScore(Guid exid, Guid[] clidArr, Guid[] subidArr, ref DataSet ds)
        {
            // Builds one table per subject. Each lists the chosen classes linked to the exam, plus
            // the KPI row stored under Guid.Empty, with subname as an extended property.
            StringBuilder clidstr = new StringBuilder("");
            foreach (Guid clid in clidArr)
            {
                clidstr.AppendFormat("'{0}',", Convert.ToString(clid));
            }
            if (clidArr.Length > 0)
            {
                clidstr.Remove(clidstr.Length - 1, 1);
            }

            // The first half left-joins the KPI row, so a linked class with no KPI row for the
            // subject still appears, with NULL average and rank. UNION also removes rows that are
            // identical between the two halves.
            string strSql = @"select 
	                                a.exid, 
                                    a.clid, 
                                    b.subid,
                                    b.avgscore, 
                                    b.graderank, 
                                    case c.clname when null then '全年级' else c.clname end,  
                                    c.major, 
                                    d.ctname
	                                from [tab_exam.class] a
	                                left join [tab_exam.subject.class.basickpi] b 
                                        on a.exid=b.exid and a.clid=b.clid and b.subid=@subid
	                                left join [tab_class] c 
                                        on a.clid=c.clid
	                                left join [tab_classtype] d 
                                        on c.ctid=d.ctid
	                                where 
                                        a.clid in ({0}) and a.exid='{1}'
                                union
                                select 
	                                b.exid, 
                                    b.clid, 
                                    b.subid,
                                    b.avgscore, 
                                    b.graderank, 
                                    case c.clname when null then '全年级' else c.clname end,  
                                    c.major, 
                                    d.ctname
	                                from [tab_exam.subject.class.basickpi] b 
	                                left join [tab_class] c 
                                        on b.clid=c.clid
	                                left join [tab_classtype] d 
                                        on c.ctid=d.ctid
	                                where 
                                        b.exid='{1}' and b.clid='{2}' and b.subid=@subid";

            // Format slots: {0} class list, {1} exid, {2} Guid.Empty in its hyphenated text form.
            strSql = string.Format(strSql, clidstr.ToString(), Convert.ToString(exid), Convert.ToString(Guid.Empty));

            SqlParameter[] parameters = {
					new SqlParameter("@subid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                foreach (Guid subid in subidArr)
                {
                    parameters[0].Value = subid;
                    DataTable dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                    dt.ExtendedProperties["subname"] = new SubDAL().GetSubById(subid).Subname;
                    ds.Tables.Add(dt);
                }
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 班级总成绩报表
        /// </summary>
        /// <param name="ayid"></param>
        /// <param name="clid"></param>
        /// <param name="dt"></param>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool GetClassAcademicTermScoreReport(Guid ayid, Guid clid, ref DataTable dt,ref DataSet ds)
        {
            // Fills dt with the class roster. For each exam the class was linked to in academic
            // year ayid, ordered by start date, it appends to ds a table of weighted per-student
            // totals.
            string strSql = @"select b.clname 班级名称, a.stid, a.stcode 学号, a.stname 姓名
                                    from [tab_student] a inner join [tab_class] b on a.clid=b.clid 
                                    where a.clid=@clid
                                    ";

            string strSql1 = @"select a.exid, b.exname, b.exsdate from [tab_exam.class] a
                                    inner join [tab_exam] b on a.exid=b.exid
                                    where 
                                    clid=@clid
                                    and
                                    a.exid in
                                    (
                                    select exid from [tab_exam]
                                    where ayid=@ayid
                                    )
                                    order by exsdate asc";

            // The total adds up score × percentage / 100 over the exam's subjects, with a missing
            // score counted as 0. Example: percentage 50 and subject scores 90 and 70 give 80. A
            // student with no score row for the exam does not appear in that exam's table.
            string strSql2 = @"select a.exid, a.clid, a.stid, SUM(ISNULL(a.score, 0)*b.percentage/100) as 总分 from [tab_exam.score] a
                                    inner join [tab_exam] b on a.exid=b.exid
                                    where a.exid=@exid
                                    and a.clid=@clid
                                    group by a.exid, a.clid, a.stid";

            SqlParameter[] parameters = {
					new SqlParameter("@ayid", SqlDbType.UniqueIdentifier), 
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@exid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = ayid;
                parameters[1].Value = clid;
                // @exid is DBNull for the roster and exam-list queries, which do not use it.
                parameters[2].Value = Convert.DBNull;

                dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                // The exam list stays open on a reader while each exam's totals are fetched by
                // separate calls.
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                while (reader.Read())
                {
                    Guid exid = Guid.Parse(Convert.ToString(reader["exid"]));
                    
                    parameters[2].Value = exid;

                    DataTable dt1 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                    Entity.ExamInfo examInfo = new Entity.ExamInfo();
                    new ExamDAL().GetExamById(exid, ref examInfo);
                    // The exam name property appends the percentage, as the decimal prints, with a
                    // % sign in brackets. The percentage comes from GetExamById, which reads NULL
                    // as 100.
                    dt1.ExtendedProperties["exname"] = examInfo.Exname + "(" + examInfo.Percentage + "%)";
                    
                    ds.Tables.Add(dt1);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 班级学年总成绩报表
        /// </summary>
        /// <param name="ayyear"></param>
        /// <param name="clid"></param>
        /// <param name="dt"></param>
        /// <param name="ds1"></param>
        /// <param name="ds2"></param>
        /// <returns></returns>
        public bool GetClassAcademicYearScoreReport(int ayyear, Guid clid,ref DataTable dt, ref DataSet ds1, ref DataSet ds2)
        {
            // Runs the term report for both terms of year ayyear. The academic-year rows with
            // ayterm 上学期 and 下学期 supply the two ayids, and the exam tables go to ds1 and ds2
            // respectively. Each DataSet gets an ayterm property only if its term was found. When
            // neither term exists, it returns true with nothing filled.
            string strSql = @"select b.clname 班级名称, a.stid, a.stcode 学号, a.stname 姓名
                                    from [tab_student] a inner join [tab_class] b on a.clid=b.clid 
                                    where a.clid=@clid
                                    ";

            string strSql1 = @"select a.exid, b.exname, b.exsdate from [tab_exam.class] a
                                    inner join [tab_exam] b on a.exid=b.exid
                                    where 
                                    clid=@clid
                                    and
                                    a.exid in
                                    (
                                    select exid from [tab_exam]
                                    where ayid=@ayid
                                    )
                                    order by exsdate asc";

            string strSql2 = @"select a.exid, a.clid, a.stid, SUM(ISNULL(a.score, 0)*b.percentage/100) as 总分 from [tab_exam.score] a
                                    inner join [tab_exam] b on a.exid=b.exid
                                    where a.exid=@exid
                                    and a.clid=@clid
                                    group by a.exid, a.clid, a.stid";

            // ayyear is written into the text as an integer.
            string strSql3 = @"select ayid from [tab_academicyear] where ayyear={0} and ayterm='上学期'";

            string strSql4 = @"select ayid from [tab_academicyear] where ayyear={0} and ayterm='下学期'";

            strSql3 = string.Format(strSql3, ayyear);
            strSql4 = string.Format(strSql4, ayyear);

            SqlParameter[] parameters = {
					new SqlParameter("@ayid", SqlDbType.UniqueIdentifier), 
                    new SqlParameter("@clid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@exid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader3 = null;
            SqlDataReader reader4 = null;
            SqlDataReader reader = null;
            try
            {
                reader3 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql3);
                if (reader3.Read())
                {
                    //上学期

                    Guid ayid = Guid.Parse(Convert.ToString(reader3["ayid"]));
                    parameters[0].Value = ayid;
                    parameters[1].Value = clid;
                    parameters[2].Value = Convert.DBNull;

                    // Both terms run the same roster query for clid, so dt ends up as the class
                    // roster whichever term ran last.
                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                    reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                    while (reader.Read())
                    {
                        Guid exid = Guid.Parse(Convert.ToString(reader["exid"]));

                        parameters[2].Value = exid;

                        DataTable dt1 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                        Entity.ExamInfo examInfo = new Entity.ExamInfo();
                        new ExamDAL().GetExamById(exid, ref examInfo);
                        dt1.ExtendedProperties["exname"] = examInfo.Exname + "(" + examInfo.Percentage + "%)";

                        ds1.Tables.Add(dt1);
                    }
                    // The first term's reader is closed here, so the variable can hold the second
                    // term's reader; the finally block closes whichever reader is still set.
                    reader.Close();

                    ds1.ExtendedProperties["ayterm"] = "上学期";
                }

                reader4 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql4);
                if (reader4.Read())
                {
                    //下学期

                    Guid ayid = Guid.Parse(Convert.ToString(reader4["ayid"]));
                    parameters[0].Value = ayid;
                    parameters[1].Value = clid;
                    parameters[2].Value = Convert.DBNull;

                    dt = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);

                    reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                    while (reader.Read())
                    {
                        Guid exid = Guid.Parse(Convert.ToString(reader["exid"]));

                        parameters[2].Value = exid;

                        DataTable dt1 = SQLHelper.GetDataTable(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                        Entity.ExamInfo examInfo = new Entity.ExamInfo();
                        new ExamDAL().GetExamById(exid, ref examInfo);
                        dt1.ExtendedProperties["exname"] = examInfo.Exname + "(" + examInfo.Percentage + "%)";

                        ds2.Tables.Add(dt1);
                    }

                    ds2.ExtendedProperties["ayterm"] = "下学期";
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader3 != null)
                {
                    reader3.Close();
                }
                if (reader4 != null)
                {
                    reader4.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }


        /// <summary>
        /// 获取包含某学生的信息列表
        /// </summary>
        /// <param name="ayid"></param>
        /// <param name="stcode"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool GetExamsBySaid(Guid ayid, string stcode, ref IList<ExamInfo> list)
        {
            // Lists the exams of academic year ayid in which a student with the given stcode is a
            // joined candidate, appended to list, without percentage. If several students share
            // the stcode, the exams of any of them are included.
            string strSql = @"select a.exid, a.exname, a.extype, a.exsdate, a.exedate, 
                                    a.ayid, a.major, a.grade
                                    from [tab_exam] a
                                    where ayid=@ayid
                                    and exid in 
                                    (
	                                    select exid from [tab_exam.student]
	                                    where
	                                    stid in (select stid from [tab_student] where stcode=@stcode)
	                                    and status=0
                                    )";

            SqlParameter[] parameters = {
					new SqlParameter("@ayid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@stcode",SqlDbType.VarChar)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = ayid;
                parameters[1].Value = stcode;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    ExamInfo examInfo = new ExamInfo();

                    examInfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    examInfo.Exname = reader.GetString(1);
                    examInfo.Extype = reader.GetString(2);

                    examInfo.Ayinfo.Ayid = Guid.Parse(Convert.ToString(reader[5]));
                    examInfo.Major = Convert.ToString(reader[6]);
                    examInfo.Grade = Convert.ToInt32(reader[7]);

                    if (!DBNull.Value.Equals(reader[3]))
                    {
                        examInfo.Exsdate = reader.GetDateTime(3);
                    }

                    if (!DBNull.Value.Equals(reader[4]))
                    {
                        examInfo.Exedate = reader.GetDateTime(4);
                    }

                    list.Add(examInfo);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 获取考试科目管理单录分类型
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <returns></returns>
        public Entity.InputScoreUser GetInputScoreUser(Guid exid, Guid subid)
        {
            // Reads inputuser for the exam's subject row; an exception also returns None.
            string strSql = @"select inputuser from [tab_exam.subject] 
                                    where exid=@exid
                                    and subid=@subid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid",SqlDbType.UniqueIdentifier)
			};

            try
            {
                parameters[0].Value = exid;
                parameters[1].Value = subid;

                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                int inputuser;
                // Only 1 (年级模式) maps to ExaminationMaster; every other integer, including 0 and 2
                // (班级模式), maps to NormalTeacher. A null column or a missing row becomes an empty
                // string, which fails TryParse and yields None.
                if (Int32.TryParse(Convert.ToString(obj), out inputuser))
                {
                    if (inputuser == (int)InputScoreUser.ExaminationMaster)
                    {
                        return InputScoreUser.ExaminationMaster;
                    }
                    else
                    {
                        return InputScoreUser.NormalTeacher;
                    }
                }
                else
                {
                    return InputScoreUser.None;
                }
            }
            catch (Exception)
            {
                return InputScoreUser.None;
            }
        }

        /// <summary>
        /// 获取考试属性
        /// </summary>
        /// <param name="exid"></param>
        /// <returns></returns>
        public Entity.ExamStatus GetExamStatus(Guid exid)
        {
            // Reads forbiddenstatus for one exam; an exception also returns None.
            string strSql = @"select forbiddenstatus from [tab_exam] 
                                    where exid=@exid";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier)
			};

            try
            {
                parameters[0].Value = exid;

                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                int forbiddenstatus;
                // Only 1 maps to Close. Both 0 and the default 2 that Add stores map to Open. A
                // null value or a missing row gives None.
                if (Int32.TryParse(Convert.ToString(obj), out forbiddenstatus))
                {
                    if (forbiddenstatus == 1)
                    {
                        return ExamStatus.Close;
                    }
                    else
                    {
                        return ExamStatus.Open;
                    }
                }
                else
                {
                    return ExamStatus.None;
                }
            }
            catch (Exception)
            {
                return ExamStatus.None;
            }
        }

        /// <summary>
        /// 获取同年级同专业考试
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exid"></param>
        /// <returns></returns>
        public bool GetExamByGrade(ref IList<Entity.ExamInfo> list, Guid exid)
        {
            // Returns the other exams that share the given exam's grade and major, newest start
            // date first, filled the same way as GetPagedExam. The given exam itself is excluded,
            // and an unknown exid yields no rows. Exams with a NULL start date sort last, because
            // SQL Server orders NULL after every value when sorting descending.
            string strSql = @"select a.exid, a.exname, a.ayid, a.exsdate, a.exedate, a.extype, a.major, 
                                    b.ayname, b.ayterm, a.grade, a.forbiddenstatus, a.percentage  
                                    from [tab_exam] a
	                                inner join [tab_exam] c on a.grade=c.grade and a.major=c.major
                                    inner join tab_academicyear b on b.ayid = a.ayid
	                                where c.exid=@exid
                                    and a.exid<>@exid
	                                order by a.exsdate desc";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier)
			};

            SqlDataReader reader = null;
            try
            {
                parameters[0].Value = exid;

                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (reader.Read())
                {
                    Entity.ExamInfo examInfo = new Entity.ExamInfo();
                    examInfo.Exid = Guid.Parse(Convert.ToString(reader[0]));
                    examInfo.Exname = reader.GetString(1);
                    examInfo.Ayinfo.Ayid = Guid.Parse(Convert.ToString(reader[2]));
                    examInfo.Extype = reader.GetString(5);

                    examInfo.Ayinfo.Ayname = reader.GetString(7);
                    examInfo.Ayinfo.Ayterm = reader.GetString(8);
                    examInfo.Grade = reader.GetInt32(9);

                    // A NULL forbiddenstatus reads as 0, as in GetPagedExam.
                    examInfo.ForbiddenStatus = 0;
                    if (!DBNull.Value.Equals(reader[10]))
                    {
                        examInfo.ForbiddenStatus = reader.GetInt32(10);
                    }

                    examInfo.Major = reader.GetString(6);

                    if (!DBNull.Value.Equals(reader[3]))
                    {
                        examInfo.Exsdate = reader.GetDateTime(3);
                    }

                    if (!DBNull.Value.Equals(reader[4]))
                    {
                        examInfo.Exedate = reader.GetDateTime(4);
                    }

                    if (!DBNull.Value.Equals(reader[11]))
                    {
                        examInfo.Percentage = Convert.ToDecimal(reader[11]);
                    }
                    else
                    {
                        examInfo.Percentage = 100;
                    }

                    list.Add(examInfo);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 生成准考证号
        /// </summary>
        /// <param name="refexid"></param>
        /// <param name="exid"></param>
        /// <param name="subname"></param>
        /// <param name="roomcapacity"></param>
        /// <param name="prefix"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GenerateExamineeNumber(Guid refexid, Guid exid, string subname, int roomcapacity, string prefix, out int errorcode)
        {
            // Runs cp_GenerateExamineeNumber with the exam, reference exam, composite subject
            // name, room capacity and number prefix, and returns the procedure's @status as
            // errorcode. Only status 0 returns true. Here an exception sets errorcode 2, not 1.
            errorcode = 0;

            // With CommandType.StoredProcedure, parameters are bound by name, so their order in
            // this array does not have to follow the procedure's declaration.
            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subname", SqlDbType.VarChar,50),
                    new SqlParameter("@roomcapacity", SqlDbType.Int),
                    new SqlParameter("@prefix", SqlDbType.VarChar,50),
                    new SqlParameter("@status",SqlDbType.Int),
                    new SqlParameter("@refexid",SqlDbType.UniqueIdentifier)
			};

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);

            try
            {
                conn.Open();

                SqlCommand cmd = new SqlCommand("cp_GenerateExamineeNumber", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                parameters[0].Value = exid;
                parameters[1].Value = subname;
                parameters[2].Value = roomcapacity;
                parameters[3].Value = prefix;
                parameters[4].Direction = ParameterDirection.Output;
                parameters[5].Value = refexid;

                cmd.Parameters.AddRange(parameters);

                cmd.ExecuteNonQuery();

                errorcode = Convert.ToInt32(parameters[4].Value);

                cmd.Parameters.Clear();

                conn.Close();

                return errorcode == 0;
            }
            catch (Exception)
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }

                errorcode = 2;
                return false;
            }
        }

        /// <summary>
        /// 导入准考证号及编排信息
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool ImportExamineeNumber(Guid exid, IList<ExamstuInfo> list, out int affectedRows)
        {
            // Writes imported room, seat and examinee numbers onto the exam's candidate rows in
            // one transaction. Students are matched by stcode, using the first stid found.
            // Withdrawn candidates are updated too, since status is not filtered. On an exception
            // everything rolls back and affectedRows is reset to 0.
            affectedRows=0;

            string strSql = @"update [tab_exam.student] set roomnum=@roomnum, seatnum=@seatnum, 
                                    examnum=@examnum where exid=@exid and 
                                    stid = (select top 1 stid from [tab_student] where stcode=@stcode)";

            SqlParameter[] parameters = {
					new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@stcode", SqlDbType.VarChar),
                    new SqlParameter("@roomnum", SqlDbType.VarChar),
                    new SqlParameter("@seatnum", SqlDbType.VarChar),
                    new SqlParameter("@examnum", SqlDbType.VarChar)
			};

            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                // exid is fixed for the whole import; only the student's values change per item.
                parameters[0].Value = exid;
                
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();

                transaction = conn.BeginTransaction();

                foreach (ExamstuInfo examstuInfo in list)
                {
                    parameters[1].Value = examstuInfo.Stuinfo.Stcode;
                    parameters[2].Value = examstuInfo.Roomnum;
                    parameters[3].Value = examstuInfo.Seatnum;
                    parameters[4].Value = examstuInfo.Examnum;

                    // affectedRows counts items whose update changed at least one row. An unknown
                    // stcode, or a student with no candidate row for the exam, adds nothing and
                    // raises no error.
                    if (SQLHelper.ExecuteNonQuery(transaction, CommandType.Text, strSql, parameters) > 0)
                    {
                        affectedRows++;
                    }
                }

                transaction.Commit();

                return true;
            }
            catch (Exception)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }

                affectedRows = 0;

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

        #endregion
    }
}
