/*
 * Manages teaching classes in tab_class: batch insertion, renaming, deletion guarded by student
 * and exam links, and several lookups. The lookups are by id, by year, by one or more exams, and
 * by student code. Edit and GetList share a per-year class teacher stored in
 * [tab_class.subject.teacher] under an all-empty subject id. The methods keep no shared state and
 * each opens its own reader or connection. Results return through ref lists or return values, with
 * an integer errorcode and false or null on failure; most exceptions are caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;

using Entity;

using DBUtility;

namespace SQLServerDAL
{
    public class ClDAL : IDAL.IClDAL
    {

        /// <summary>
        /// 批量添加教学班
        /// </summary>
        /// <param name="list">待添加教学班实体列表</param>
        /// <returns>操作状态</returns>
        public bool AddOrUpdate(IList<ClassInfo> list, out int errorcode)
        {
            // AddOrUpdate errorcodes: 0 on commit, 1 when any step throws and the whole batch is
            // rolled back.
            errorcode = 0;
            // A class counts as existing when its name and year match. Existing rows are left
            // untouched; only unmatched entries are inserted.
            string existSql = @"select count(clid) from tab_class where clname=@clname and year=@year";
            string insertSql = @"insert into tab_class (clname, ctid, year, major, seq)
                                values (@clname, @ctid, @year, @major, @seq)";
            SqlParameter[] paras = new SqlParameter[]{
                       new SqlParameter("@clname", System.Data.SqlDbType.VarChar,250),
                       new SqlParameter("@ctid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("year", System.Data.SqlDbType.Int),
                       new SqlParameter("@major", System.Data.SqlDbType.VarChar, 50),
                       new SqlParameter("@seq", System.Data.SqlDbType.Int)
            };
            SqlConnection dbCon = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            dbCon.Open();
            // Open and BeginTransaction run outside the try, so their failures throw to the
            // caller.
            SqlTransaction dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
            try
            {
                foreach (ClassInfo cl in list)
                {
                    paras[0].Value = cl.Clname;
                    // A null Ctinfo throws here inside the try, which rolls back every insert made
                    // so far.
                    paras[1].Value = cl.Ctinfo.Ctid;
                    paras[2].Value = cl.Year;
                    paras[3].Value = cl.Major;
                    // A missing Seq is stored as NULL; the cast to object lets both branches of
                    // the conditional share one type.
                    paras[4].Value = cl.Seq.HasValue ? (object)cl.Seq : DBNull.Value;

                    // The check and the insert run on the same transaction, so rows inserted
                    // earlier in the batch are visible. Two list entries with the same name and
                    // year therefore produce one row.
                    object o = SQLHelper.ExecuteScalar(dbTran, System.Data.CommandType.Text, existSql, paras);
                    if (Convert.ToInt32(o) <= 0)
                    {
                        SQLHelper.ExecuteNonQuery(dbTran, System.Data.CommandType.Text, insertSql, paras);
                    }
                }
                // Commits only after every entry has been processed, so the batch is all or
                // nothing.
                dbTran.Commit();
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                dbTran.Rollback();
                return false;
            }
            finally
            {
                if (dbCon != null && dbCon.State == System.Data.ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 通过教学班类别id查询教学班类别名
        /// </summary>
        /// <param name="clid">班级Id</param>
        /// <returns>班级名</returns>
        public string GetClassNameById(Guid clid)
        {
            // Returns the empty string both when no class has this id and when the query fails.
            string selectsql = @"select clname from [tab_class] where clid=@clid";
            SqlParameter[] paras = new SqlParameter[]{
                      new SqlParameter("@clid",System.Data.SqlDbType.UniqueIdentifier)
            };
            SqlDataReader reader = null;
            try
            {
                paras[0].Value = clid;
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                        System.Data.CommandType.Text, selectsql, paras);
                if (reader.Read())
                {
                    return Convert.ToString(reader[0]);
                }
                return "";
            }
            catch (Exception)
            {
                return "";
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
        /// 编辑修改教学班
        /// </summary>
        /// <param name="clInfo">班级实体</param>
        /// <returns>操作状态</returns>
        public bool Edit(Guid ayid, Guid tcid, ClassInfo clInfo, out int errorcode)
        {
            // Edit errorcodes: 1 means another class already has this name and year, 2 means the
            // class update matched no row or any step threw.
            errorcode = 0;
            // The clid<>@clid clause excludes the class itself, so saving a class under its own
            // name is allowed.
            string existSql = @"select count(clid) from tab_class where clid<>@clid and clname=@clname and year=@year";
            // Only the name, type and sequence change; year is used only for the clash check, and
            // major is not written.
            string updateSql = @"update tab_class set clname=@clname, ctid=@ctid, seq=@seq where clid=@clid";
            // Teacher rows are keyed by year id, class and subject. The subject id is fixed to
            // Guid.Empty below, the same key GetList reads for the class teacher.
            string isExistSql = @"select count(0) from [tab_class.subject.teacher] where ayid=@ayid and clid=@clid and subid=@subid";
            string insertSql = @"insert into [tab_class.subject.teacher] (ayid, clid, subid, tcid) values (@ayid, @clid, @subid, @tcid)";
            string updateSql2 = @"update [tab_class.subject.teacher] set tcid=@tcid where ayid=@ayid and clid=@clid and subid=@subid";
            SqlParameter[] paras = new SqlParameter[]{
                       new SqlParameter("@clid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("@clname", System.Data.SqlDbType.VarChar, 250),
                       new SqlParameter("@ctid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("@seq", System.Data.SqlDbType.Int),
                       new SqlParameter("@year", System.Data.SqlDbType.Int),
                       new SqlParameter("@subid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("@tcid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("@ayid", System.Data.SqlDbType.UniqueIdentifier)
            };
            paras[0].Value = clInfo.Clid;
            paras[1].Value = clInfo.Clname;
            paras[2].Value = clInfo.Ctinfo.Ctid;
            paras[3].Value = clInfo.Seq.HasValue ? (object)clInfo.Seq : DBNull.Value;
            paras[4].Value = clInfo.Year;
            paras[5].Value = Guid.Empty;
            // Passing Guid.Empty for the teacher writes NULL, which clears the assignment.
            paras[6].Value = tcid.Equals(Guid.Empty) ? DBNull.Value : (object)tcid;
            paras[7].Value = ayid;
            try
            {
                // One parameter array is passed to every statement, and each SQL text uses only
                // the names it references.
                object oCount = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, existSql, paras);
                if (Convert.ToInt32(oCount) > 0)
                {
                    errorcode = 1;
                    return false;
                }
                // Each statement runs on its own call without a transaction, so an exception after
                // this update leaves the update applied and returns code 2.
                int i = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, updateSql, paras);
                object oIsExist = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, isExistSql, paras);
                if (Convert.ToInt32(oIsExist) > 0)
                {
                    SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, updateSql2, paras);
                }
                else
                {
                    SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, insertSql, paras);
                }
                // The teacher row has already been updated or inserted by this point, even when
                // the class update count was 0.
                if (i <= 0)
                {
                    errorcode = 2;
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                errorcode = 2;
                return false;
            }
        }

        /// <summary>
        /// 获取班级列表
        /// </summary>
        /// <param name="list">班级列表</param>
        /// <param name="year">年级</param>
        /// <param name="ayid">学年</param>
        /// <returns>操作状态</returns>
        public bool GetList(ref IList<ClassInfo> list, int year, Guid ayid)
        {
            // The left joins keep classes that have no teacher for the given year. The teacher row
            // is matched on the year id and the fixed empty subject id, and results are ordered by
            // sequence, then type name.
            string selectSql = @"select a.clid, a.clname, b.ctid, 
                                b.ctname, a.year, a.major, a.seq,
                                d.tccode, d.tcname, d.tcid
                                from tab_class a 
                                inner join tab_classtype b on a.ctid=b.ctid
                                left join [tab_class.subject.teacher] c on a.clid=c.clid and ayid=@ayid and subid=@subid
                                left join [tab_teacher] d on c.tcid = d.tcid
                                where a.year=@year order by seq, ctname";
            SqlParameter[] paras = new SqlParameter[]{
                      new SqlParameter("@year",System.Data.SqlDbType.Int),
                      new SqlParameter("@ayid",System.Data.SqlDbType.UniqueIdentifier),
                      new SqlParameter("@subid",System.Data.SqlDbType.UniqueIdentifier)
            };
            SqlDataReader reader = null;
            try
            {
                paras[0].Value = year;
                paras[1].Value = ayid;
                paras[2].Value = Guid.Empty;
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, selectSql, paras);
                while (reader.Read())
                {
                    ClassInfo classInfo = new ClassInfo();
                    classInfo.Clid = Guid.Parse(Convert.ToString(reader[0]));
                    classInfo.Clname = Convert.ToString(reader[1]);
                    classInfo.Ctinfo.Ctid = Guid.Parse(Convert.ToString(reader[2]));
                    classInfo.Ctinfo.Ctname = Convert.ToString(reader[3]);
                    // Year is taken from the argument, which the WHERE clause guarantees equals
                    // column 4, so that column is not read.
                    classInfo.Year = year;
                    classInfo.Major = Convert.ToString(reader[5]);
                    // Seq stays unset when the column is NULL.
                    if (!DBNull.Value.Equals(reader[6]))
                    {
                        classInfo.Seq = Convert.ToInt32(reader[6]);
                    }
                    // Without a teacher row these columns are NULL; Convert.ToString turns them
                    // into empty strings, and Tcid stays unset.
                    classInfo.Tcinfo.Tccode = Convert.ToString(reader[7]);
                    classInfo.Tcinfo.Tcname = Convert.ToString(reader[8]);
                    if (!DBNull.Value.Equals(reader[9]))
                    {
                        classInfo.Tcinfo.Tcid = Guid.Parse(Convert.ToString(reader[9]));
                    }
                    list.Add(classInfo);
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
        /// 通过考试查询所有班级列表
        /// </summary>
        /// <param name="examInfo">考试实体</param>
        /// <param name="unjoinedList">未加入考试班级列表</param>
        /// <param name="joinedList">已加入考试班级列表</param>
        /// <returns>操作状态</returns>
        public bool GetListByExid(ExamInfo examInfo, ref IList<ClassInfo> unjoinedList, ref IList<ClassInfo> joinedList, out int errorcode)
        {
            errorcode = 0;
            // The two queries share the grade and major filter and differ only in NOT IN versus IN
            // on the exam's class links, which splits the classes between the two lists.
            string sql = @"select a.clid, a.clname, a.ctid, a.year, a.major, b.ctname from [tab_class] a 
                                    inner join [tab_classtype] b on a.ctid=b.ctid where a.year=@year and
                                    a.major=@major and a.clid not in 
                                    (select clid from [tab_exam.class] where exid=@exid)";
            string sql2 = @"select a.clid, a.clname, a.ctid, a.year, a.major, b.ctname from [tab_class] a 
                                    inner join [tab_classtype] b on a.ctid=b.ctid where a.year=@year and
                                    a.major=@major and a.clid in 
                                    (select clid from [tab_exam.class] where exid=@exid)";
            SqlParameter[] paras = { 
                                       new SqlParameter("@year", System.Data.SqlDbType.Int),
                                       new SqlParameter("@major", System.Data.SqlDbType.VarChar, 50),
                                       new SqlParameter("@exid", System.Data.SqlDbType.UniqueIdentifier)
            };
            SqlDataReader reader = null;
            SqlDataReader reader2 = null;
            try
            {
                // The exam's Grade is matched against the class year column.
                paras[0].Value = examInfo.Grade;
                paras[1].Value = examInfo.Major;
                paras[2].Value = examInfo.Exid;
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, sql, paras);
                // unjoinedList receives the classes not yet linked to the exam, and joinedList below
                // receives the linked ones.
                while (reader.Read())
                {
                    ClassInfo classInfo = new ClassInfo();
                    classInfo.Clid = Guid.Parse(Convert.ToString(reader[0]));
                    classInfo.Clname = Convert.ToString(reader[1]);
                    classInfo.Ctinfo.Ctid = Guid.Parse(Convert.ToString(reader[2]));
                    classInfo.Ctinfo.Ctname = Convert.ToString(reader[5]);
                    classInfo.Major = Convert.ToString(reader[4]);
                    classInfo.Year = Convert.ToInt32(reader[3]);
                    unjoinedList.Add(classInfo);
                }
                // The first reader is closed only in finally, so both readers are open at the same
                // time here.
                reader2 = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, sql2, paras);
                while (reader2.Read())
                {
                    ClassInfo classInfo = new ClassInfo();
                    classInfo.Clid = Guid.Parse(Convert.ToString(reader2[0]));
                    classInfo.Clname = Convert.ToString(reader2[1]);
                    classInfo.Ctinfo.Ctid = Guid.Parse(Convert.ToString(reader2[2]));
                    classInfo.Ctinfo.Ctname = Convert.ToString(reader2[5]);
                    classInfo.Major = Convert.ToString(reader2[4]);
                    classInfo.Year = Convert.ToInt32(reader2[3]);
                    joinedList.Add(classInfo);
                }
                return true;
            }
            catch (Exception)
            {
                // Either list may already hold rows added before the failure.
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
        /// 通过考试Id数列返回班级交集列表
        /// </summary>
        /// <param name="exidArr">考试id数列</param>
        /// <param name="list">返回班级列表</param>
        /// <param name="errorcode">状态码</param>
        /// <returns>方法状态</returns>
        public bool GetListByExids(Guid[] exidArr, ref IList<ClassInfo> list, out int errorcode)
        {
            errorcode = 0;
            // Returns the classes linked to every given exam, which is the intersection of their
            // class sets.
            string sql = @"select a.clid, a.clname, a.ctid, a.year, a.major, b.ctname 
                                    from [tab_class] a 
                                    inner join [tab_classtype] b on a.ctid=b.ctid ";
            List<SqlParameter> paras = new List<SqlParameter>();
            // Adds one IN filter per exam, joined by AND. For two ids the text becomes "where
            // a.clid in (... @exid0) and a.clid in (... @exid1)". An empty array adds no WHERE
            // clause, so every class is returned.
            for (int i = 0; i < exidArr.Length; i++)
            {
                if (i != 0)
                {
                    sql += " and ";
                }
                else
                {
                    sql += " where ";
                }
                sql += @" a.clid in (select clid from [tab_exam.class]
                                        where exid = @exid" + i + ")";
                // Parameter names are numbered by array index, and the ids are bound as values
                // rather than concatenated into the SQL.
                SqlParameter para = new SqlParameter("@exid" + i, System.Data.SqlDbType.UniqueIdentifier);
                para.Value = exidArr[i];
                paras.Add(para);
            }
            SqlDataReader reader = null;
            try
            {
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, sql, paras.ToArray());
                while (reader.Read())
                {
                    ClassInfo classInfo = new ClassInfo();
                    classInfo.Clid = Guid.Parse(Convert.ToString(reader[0]));
                    classInfo.Clname = Convert.ToString(reader[1]);
                    classInfo.Ctinfo.Ctid = Guid.Parse(Convert.ToString(reader[2]));
                    classInfo.Ctinfo.Ctname = Convert.ToString(reader[5]);
                    classInfo.Major = Convert.ToString(reader[4]);
                    classInfo.Year = Convert.ToInt32(reader[3]);
                    list.Add(classInfo);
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
        /// Finds the class a student currently belongs to. It returns null with code 1 when there
        /// is no match or the query fails; with several matches, only the first row is used.
        /// </summary>
        public ClassInfo GetClassByStcode(string stcode, out int errorcode)
        {
            errorcode = 0;
            // The left join keeps a class whose type row is missing; its type name then reads as
            // an empty string.
            string sql = @"select a.clid, a.clname, a.ctid, a.year, a.major, b.ctname
                                    from [tab_class] a
                                    left join [tab_classtype] b on a.ctid=b.ctid 
                                    inner join [tab_student] c on a.clid=c.clid
                                    where c.stcode=@stcode";
            SqlParameter[] paras = {
                                       new SqlParameter("@stcode", System.Data.SqlDbType.VarChar)
                                   };
            SqlDataReader reader = null;
            try
            {
                paras[0].Value = stcode;
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, sql, paras);
                if (reader.Read())
                {
                    ClassInfo ci = new ClassInfo();
                    ci.Clid = Guid.Parse(Convert.ToString(reader[0]));
                    ci.Clname = Convert.ToString(reader[1]);
                    ci.Ctinfo.Ctid = Guid.Parse(Convert.ToString(reader[2]));
                    ci.Ctinfo.Ctname = Convert.ToString(reader[5]);
                    ci.Major = Convert.ToString(reader[4]);
                    ci.Year = Convert.ToInt32(reader[3]);
                    return ci;
                }
                else
                {
                    errorcode = 1;
                    return null;
                }

            }
            catch (Exception)
            {
                errorcode = 1;
                return null;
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
        /// Collects the student's current class together with every source class from the student's
        /// class-transfer records, so past classes are included as well.
        /// </summary>
        public bool GetAllClassByStcode(string stcode, ref IList<ClassInfo> list, out int errorcode)
        {
            errorcode = 0;
            // UNION merges duplicates, so a class that is both current and a transfer source
            // appears once.
            string sql = @"select a.clid, a.clname, a.ctid, a.year, a.major, b.ctname
		                            from [tab_class] a
		                            left join [tab_classtype] b on a.ctid=b.ctid 
		                            where a.clid in 
		                            (
			                            select clid from [tab_student] b where b.stcode=@stcode
			                            union
			                            select sourceclid from [tab_shiftclassrecord] c 
				                            inner join [tab_student] d on c.stid=d.stid
				                            where d.stcode=@stcode
		                            )";
            SqlParameter[] paras = {
                                       new SqlParameter("@stcode", System.Data.SqlDbType.VarChar)
                                   };
            SqlDataReader reader = null;
            try
            {
                paras[0].Value = stcode;
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, sql, paras);
                while (reader.Read())
                {
                    ClassInfo cl = new ClassInfo();
                    cl.Clid = Guid.Parse(Convert.ToString(reader[0]));
                    cl.Clname = Convert.ToString(reader[1]);
                    cl.Ctinfo.Ctid = Guid.Parse(Convert.ToString(reader[2]));
                    cl.Ctinfo.Ctname = Convert.ToString(reader[5]);
                    cl.Major = Convert.ToString(reader[4]);
                    cl.Year = Convert.ToInt32(reader[3]);
                    list.Add(cl);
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
        /// 通过id数组批量删除班级
        /// </summary>
        /// <param name="clidArr">班级id数组</param>
        /// <returns>操作状态</returns>
        public bool Delete(Guid[] clidArr, out int errorcode)
        {
            // Delete errorcodes: 1 means a class still has students, 2 means it is linked to an
            // exam or a step threw.
            string isStuExist = @"select count(*) from [tab_student] where clid=@clid";
            string isExamClassExist = @"select count(*) from [tab_exam.class] where clid=@clid";
            // Removes the class row and its teacher assignments in one batch that shares the same
            // @clid value.
            string deleteSql = @"delete from [tab_class] where clid=@clid; 
                                    delete from [tab_class.subject.teacher] where clid=@clid";
            SqlParameter[] paras = { 
                                       new SqlParameter("@clid", System.Data.SqlDbType.UniqueIdentifier)
            };
            SqlConnection dbCon = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            SqlTransaction dbTran = null;
            try
            {
                dbCon.Open();
                // Ids are checked and deleted one at a time within a single transaction; the first
                // blocked id stops the loop.
                dbTran = dbCon.BeginTransaction();
                foreach (Guid clid in clidArr)
                {
                    paras[0].Value = clid;
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(dbTran, System.Data.CommandType.Text, isStuExist, paras)) > 0)
                    {
                        // Returning here skips Commit. Closing the connection in finally rolls
                        // back the pending transaction, which undoes deletes made for earlier ids.
                        errorcode = 1;
                        return false;
                    }
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(dbTran, System.Data.CommandType.Text, isExamClassExist, paras)) > 0)
                    {
                        errorcode = 2;
                        return false;
                    }
                    SQLHelper.ExecuteNonQuery(dbTran, System.Data.CommandType.Text, deleteSql, paras);
                }
                errorcode = 0;
                dbTran.Commit();
                return true;
            }
            catch (Exception)
            {
                // No explicit Rollback is issued; the uncommitted transaction is rolled back when
                // finally closes the connection.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dbCon != null && dbCon.State == System.Data.ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }
    }
}
