/*
 * Maintains subjects in tab_subject and reads subject and composite-subject data linked to exams,
 * all through SQLHelper with the connectionStringToExamAnalysis connection string. Add and Edit
 * run a name-clash count before writing and report the outcome as a bool plus an errorcode. Delete
 * checks each subject for exam, composite and class-teacher links inside one transaction, then
 * removes the subject and its score intervals. The read methods fill a caller-supplied list or
 * return one entity, turning errors into false or null. They share one full-score rule: Fullscore
 * is left unset when the column is NULL or does not parse as a decimal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDAL;
using System.Data.SqlClient;
using System.Data;
using Entity;
using System.Data.Common;
using System.Collections;
using DBUtility;

namespace SQLServerDAL
{
    public class SubDAL : ISubDAL
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="subInfo">实体</param>
        /// <param name="errorcode">错误代码</param>
        /// <returns>1 是成功，0 是失败</returns>
        public bool Add(SubInfo subInfo, out int errorcode)
        {
            // errorcode values are 0 for success, 1 when the name already exists, and 2 when the
            // insert affected no rows or threw.
            errorcode = 0;
            // Name equality is decided by the database, so the column's collation decides whether
            // case or trailing spaces make two names differ.
            string sqlExists = "select count(*) from tab_subject where subname=@subname";
            string sql = "insert into tab_subject (subname, fullscore) values (@subname, @fullscore)";
            SqlParameter[] parameters = 
            { 
                new SqlParameter("@subname", SqlDbType.VarChar, 250 ),
                new SqlParameter("@fullscore", SqlDbType.Decimal ),
            };

            parameters[0].Value = subInfo.Subname;
            // Fullscore is nullable, and a missing value is sent as DBNull so the column is
            // written as NULL.
            parameters[1].Value = subInfo.Fullscore.HasValue ? (object)subInfo.Fullscore : DBNull.Value;

            try
            {
                // The count query gets the same parameter array as the insert, and @fullscore
                // simply goes unused there.
                object objexists = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlExists, parameters);
                // Any existing row with the same name ends the call with errorcode 1 before
                // anything is written.
                if (Convert.ToInt32(objexists) > 0)
                {
                    errorcode = 1;
                    return false;
                }

                int ret = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parameters);
                if (ret > 0)
                {
                    return true;
                }

                errorcode = 2;   //执行失败
                return false;
            }
            catch (Exception )
            {
                errorcode = 2;   //执行失败
                return false;
            }
        }


        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="subInfo">实体</param>
        /// <param name="errorcode">错误代码</param>
        /// <returns>1 是成功，0 是失败</returns>
        public bool Edit(SubInfo subInfo, out int errorcode)
        {
            // errorcode values match Add: 1 for a name clash, 2 for an update that failed or
            // threw.
            errorcode = 0;
            // The row being edited is excluded, so saving a subject under its own current name
            // passes. Only a different subid with the same subname counts as a clash.
            string sqlExists = @"select count(subid) from tab_subject where subid<>@subid and subname=@subname";
            string sql = @"update tab_subject set subname=@subname, fullscore=@fullscore where subid=@subid";
            SqlParameter[] parameters = 
            { 
                new SqlParameter("@subid", SqlDbType.UniqueIdentifier ),
                new SqlParameter("@subname", SqlDbType.VarChar, 250 ),
                new SqlParameter("@fullscore", SqlDbType.Decimal ),
                
            };

            parameters[0].Value = subInfo.Subid;
            parameters[1].Value = subInfo.Subname;
            // A null Fullscore clears the stored full score to NULL rather than keeping the old
            // value.
            parameters[2].Value = subInfo.Fullscore.HasValue ? (object)subInfo.Fullscore : DBNull.Value;

            try
            {
                object objexists = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlExists, parameters);
                if (Convert.ToInt32(objexists) > 0)
                {
                    errorcode = 1;
                    return false;
                }

                int result = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parameters);

                // A subid that matches no row updates 0 rows and is reported as errorcode 2, the
                // same as an exception.
                if (result <= 0)
                {

                    errorcode = 2;   //执行失败
                    return false;
                }

                return true;              
            }
            catch (Exception)
            {
                errorcode = 2;   //执行失败
                return false;
            }
        }

        /// <summary>
        /// 获取某一个记录
        /// </summary>
        /// <param name="subid">GUID</param>
        /// <returns>子类</returns>
        public SubInfo GetSubById(Guid subid)
        {
            string sql = @"select subid, subname, fullscore from [tab_subject] where subid=@subid";
            SqlParameter parameter = new SqlParameter("@subid", SqlDbType.UniqueIdentifier);
            parameter.Value = subid;


            SqlDataReader sdr = null;
            try
            {

                // The entity is built up front but returned only when a row is found.
                SubInfo subInfo = new SubInfo();


                sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                    CommandType.Text, sql, parameter);

                if (sdr.Read())
                {
                    // Subid is copied from the argument rather than read from column 0, which
                    // holds the same value because of the where clause.
                    subInfo.Subid = subid;
                    subInfo.Subname = Convert.ToString(sdr[1]);

                    decimal fullScore;
                    // NULL, or a value that fails to parse, leaves Fullscore without a value. Both
                    // the string conversion and the parse use the current culture, so a stored
                    // 150.5 comes back as 150.5.
                    if (!DBNull.Value.Equals( sdr[2]) && decimal.TryParse(Convert.ToString(sdr[2]), out fullScore))
                    {
                        subInfo.Fullscore = fullScore;
                    }

                    return subInfo;
                }

                // null is returned both when no subject has this id and, from the catch below,
                // when the read fails. Callers cannot tell these cases apart.
                return null;
            }
            catch (Exception)
            {
                return null;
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
        /// 分页
        /// </summary>
        /// <param name="list">返回列表</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页摘要数</param>
        /// <param name="recordCount">总记录数</param>
        public bool GetPagedList(ref IList<SubInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            // With pageIndex 2 and pageSize 20, rows 21 to 40 are returned.
            int beginIndex = (pageIndex - 1) * pageSize + 1;
            int endIndex = beginIndex + pageSize - 1;
            string sqlCount = "select count(subid) from tab_subject";
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlCount, null));

            // Rows are numbered by subid descending, so the page order follows SQL Server's
            // ordering of uniqueidentifier values, not names or insertion order.
            string sqlp = @"select subid, subname, fullscore, row_number() over(order by subid desc) as rownumber from tab_subject";
            string sql = @"select subid, subname, fullscore from (" +
                                    sqlp + @") t where rownumber between " + beginIndex + " and " + endIndex + " order by subid desc";

            // The reader is opened before the try, so a failure to run the query reaches the
            // caller as an exception instead of false.
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, null);
            try
            {
                while (sdr.Read())
                {
                    SubInfo subInfo = new SubInfo();
                    subInfo.Subid = Guid.Parse(Convert.ToString(sdr[0]));
                    subInfo.Subname = Convert.ToString(sdr[1]);
                    decimal fullScore;
                    if (!DBNull.Value.Equals(sdr[2]) && decimal.TryParse(Convert.ToString(sdr[2]), out fullScore))
                    {
                        subInfo.Fullscore = fullScore;
                    }

                    // Each subject is appended to the caller's list, and items already in it are
                    // kept.
                    list.Add(subInfo);
                }
                return true;
            }
            catch (Exception)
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
        /// 获取所有记录
        /// </summary>
        /// <param name="list">返回列表</param>
        public bool GetAllList(ref IList<SubInfo> list, out int recordCount)
        {
            string sqlCount = "select count(subid) from tab_subject";
            // recordCount comes from its own count query, separate from the select that fills the
            // list.
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlCount, null));

            string sql = @"select subid, subname, fullscore from tab_subject";

            // The list receives every subject, in whatever order the database returns them, since
            // the select has no order by.
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, null);
            try
            {
                while (sdr.Read())
                {
                    SubInfo subInfo = new SubInfo();
                    subInfo.Subid = Guid.Parse(Convert.ToString(sdr[0]));
                    subInfo.Subname = Convert.ToString(sdr[1]);
                    decimal fullScore;
                    if (!DBNull.Value.Equals(sdr[2]) && decimal.TryParse(Convert.ToString(sdr[2]), out fullScore))
                    {
                        subInfo.Fullscore = fullScore;
                    }

                    list.Add(subInfo);
                }
                return true;
            }
            catch (Exception)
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
        /// 根据考试编号查询科目总表
        /// </summary>
        /// <param name="list">返回列表</param>
        /// <param name="exid">考试编号</param>
        /// <param name="excluded">true 是查询排除的科目</param>
        public bool GetSubByExid(ref IList<SubInfo> list, Guid exid, bool excluded)
        {
            // Subjects are linked to an exam through rows in [tab_exam.subject]. With excluded
            // false, only subjects that have a link row for this exid are returned.
            string sql = @"select subid, subname, fullscore from tab_subject where 
                                subid in (select subid from [tab_exam.subject] where exid=@exid)";

            // excluded true switches to subjects not linked to the exam. An exam id with no links then
            // returns every subject.
            if (excluded)
            {
                sql = @"select subid, subname, fullscore from tab_subject where 
                                subid not in (select subid from [tab_exam.subject] where exid=@exid)";
            }

            SqlParameter[] parameters = 
            { 
                new SqlParameter("@exid", SqlDbType.UniqueIdentifier)                
            };

            parameters[0].Value = exid;

            // As in the paged reads, a failure to open the reader happens outside the try and
            // propagates to the caller.
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parameters);
            try
            {
                while (sdr.Read())
                {
                    SubInfo subInfo = new SubInfo();
                    subInfo.Subid = Guid.Parse(Convert.ToString(sdr[0]));
                    subInfo.Subname = Convert.ToString(sdr[1]);
                    decimal fullScore;
                    if (!DBNull.Value.Equals(sdr[2]) && decimal.TryParse(Convert.ToString(sdr[2]), out fullScore))
                    {
                        subInfo.Fullscore = fullScore;
                    }

                    list.Add(subInfo);
                }
                return true;
            }
            catch (Exception)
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
        /// 根据考试编号查询组合科目
        /// </summary>
        /// <param name="list">返回列表</param>
        /// <param name="exid">考试编号</param>
        public bool GetCompositesubByExid(ref IList<SubInfo> list, Guid exid)
        {
            // The group by collapses repeated name and full-score pairs into one row. A name
            // stored with two different full scores appears once for each score.
            string sql = @"select compositesubname, compositefullscore from [tab_compositesubject]
                                    where exid=@exid group by compositesubname, compositefullscore";                      

            SqlParameter[] parameters = 
            { 
                new SqlParameter("@exid", SqlDbType.UniqueIdentifier)                
            };

            parameters[0].Value = exid;

            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parameters);
            try
            {
                while (sdr.Read())
                {
                    // Only name and full score are selected, so Subid keeps the entity's default
                    // value for these composite rows.
                    SubInfo subInfo = new SubInfo();
                    subInfo.Subname = Convert.ToString(sdr[0]);

                    decimal fullScore;
                    if (!DBNull.Value.Equals(sdr[1]) && decimal.TryParse(Convert.ToString(sdr[1]), out fullScore))
                    {
                        subInfo.Fullscore = fullScore;
                    }

                    list.Add(subInfo);
                }
                return true;
            }
            catch (Exception)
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
        /// 根据考试编号 获取相应科目
        /// </summary>
        public bool GetSubByExids(ref IList<SubInfo> list, Guid[] exidArr)
        {
            // An empty exidArr adds no where clause, so every subject is returned.
            string sql = @"select subid, subname from [tab_subject] ";
            // Each exam adds its own in condition joined by and, so only subjects linked to every
            // given exam are kept. For exams A and B the query becomes where subid in (subjects of
            // A) and subid in (subjects of B).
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
                // Each Guid is written into the SQL text inside quotes in its default string form,
                // rather than passed as a parameter.
                sql += @" subid in (select subid from [tab_exam.subject]
                                        where exid = '" + exidArr[i] + "')";


            }

            SqlDataReader sdr = null;
            try
            {
                sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, null);
                while (sdr.Read())
                {
                    SubInfo subInfo = new SubInfo();
                    subInfo.Subid = Guid.Parse(Convert.ToString(sdr[0]));
                    subInfo.Subname = Convert.ToString(sdr[1]);
                    list.Add(subInfo);
                }
                return true;
            }
            catch (Exception)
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
        /// 根据考试编号 获取相应科目
        /// </summary>
        public bool GetCompositeSubByExids(ref IList<CompositesubInfo> list, Guid[] exidArr)
        {           
            // The same and chaining applies: a composite name is kept only if it appears under
            // every given exam, and an empty array returns every name in the table.
            string sql = "select compositesubname from [tab_compositesubject]";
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
                sql += @" compositesubname in (select compositesubname from [tab_compositesubject]
                                        where exid = '" + exidArr[i] + "' group by compositesubname)";
            }


            // The final group by returns each matching composite name once, however many rows
            // carry it.
            sql += " group by compositesubname ";

            SqlDataReader sdr = null;
            try
            {
                sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, null);
                while (sdr.Read())
                {
                    CompositesubInfo subInfo = new CompositesubInfo();                    
                    subInfo.Compositesubname = Convert.ToString(sdr[0]);
                    list.Add(subInfo);
                }
                return true;
            }
            catch (Exception)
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
        /// 删除 
        /// </summary>
        /// <param name="subidArr">GUID数组</param>
        /// <param name="errorcode">错误代码</param>
        /// <returns>1 是成功，0 是失败</returns>
        public bool Delete(Guid[] subidArr, out int errorcode)
        {
            // errorcode values are 1 for a subject used by an exam or a composite, 2 for one bound
            // in [tab_class.subject.teacher], and 3 for an exception.
            errorcode = 0;
            string sql = @"select count(*) from [tab_exam.subject] where subid=@subid";    //考试里是否有此科目
            string sqlComposite = @"select count(*) from [tab_compositesubject] where subid=@subid";    //考试组合科目里是否有此科目
            string sqlTeacher = @"select count(*) from [tab_class.subject.teacher] where subid=@subid"; //用户科目绑定表里是否有此科目
            // One command removes both the subject row and its rows in [tab_scoreinterval].
            string sqlS = @"delete from [tab_subject] where subid=@subid; delete from [tab_scoreinterval] where subid=@subid";
            
            SqlParameter[] parameters = 
            { 
                new SqlParameter("@subid", SqlDbType.UniqueIdentifier )                
            };

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            SqlTransaction tran = null;

            try
            {
                conn.Open();
                // All checks and deletes for the batch run on this one transaction and are
                // committed together at the end.
                tran = conn.BeginTransaction();

                // Subjects are handled in array order. If a later subject fails a check, the
                // method returns without committing. The connection is then closed in finally, so
                // deletes already run for earlier subjects in the batch are not committed.
                foreach (Guid subid in subidArr)
                {
                    parameters[0].Value = subid;                    
                    // The || short-circuits, so the composite count is queried only when the exam
                    // count is 0.
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(tran, CommandType.Text, sql, parameters)) > 0
                        || Convert.ToInt32(SQLHelper.ExecuteScalar(tran, CommandType.Text, sqlComposite, parameters)) > 0)
                    {
                        errorcode = 1;  //错误代码，【参加考试或考试组合科目已经存在此科目】
                        return false;
                    }

                    // The teacher binding is checked only after the exam and composite checks
                    // pass, so a subject linked in both places reports errorcode 1.
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(tran, CommandType.Text, sqlTeacher, parameters)) > 0 )
                    {
                        errorcode = 2;  //错误代码，【已经存在于班级、学科里】
                        return false;
                    }

                    SQLHelper.ExecuteNonQuery(tran, CommandType.Text, sqlS, parameters);
                }               

                tran.Commit();
                errorcode = 0;

                return true;
            }
            catch (Exception)
            {
                // tran is still null if Open or BeginTransaction threw, so there is nothing to
                // roll back in that case.
                if (tran != null)
                {
                    tran.Rollback();
                }
                errorcode = 3;   //执行失败
                return false;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

    }
}
