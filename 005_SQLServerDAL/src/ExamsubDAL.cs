/*
 * Reads and writes the per-exam, per-subject rows of [tab_exam.subject], each keyed by the pair
 * exid and subid. AddSimple creates such a row and copies score intervals into [tab_scoreinterval]
 * for it. Add, AddBatchLine and the three file methods only update an existing row. The two Get
 * methods map rows back into ExamsubInfo objects. Each statement is a separate SQLHelper call with
 * no transaction around them. Every method catches exceptions and reports the outcome through its
 * bool result, with errorcode or the ref path carrying detail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using IDAL;
using DBUtility;
using Entity;

namespace SQLServerDAL
{
    /// <summary>
    /// 数据访问类:ExamsubDAL
    /// </summary>
    public class ExamsubDAL : IExamsubDAL
    {
        #region IExamsubDAL 成员

        /// <summary>
        /// 导入考试科目成绩信息
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool Add(ExamsubInfo examsubInfo, out int errorcode)
        {
            // Despite its name, this method only updates the existing row matched on exid and
            // subid and inserts nothing, so the row must already exist, as AddSimple creates it.
            errorcode = 0;
            string strSql = "update [tab_exam.subject] set inputtype=@inputtype, inputuser=@inputuser,"
                            + "exdate=@exdate, conversionrules=@conversionrules, excellent=@excellent,fullscore=@fullscore,"
                            + "good=@good, normal=@normal, poor=@poor, bad=@bad where exid=@exid and subid=@subid";
            // The assignments below fill these parameters by index, so reordering this array
            // without changing the indexes would bind values to the wrong columns.
            SqlParameter[] parameters = { 
                                        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@inputtype", SqlDbType.Int),
                                        new SqlParameter("@inputuser", SqlDbType.Int),
                                        new SqlParameter("@exdate", SqlDbType.DateTime),
                                        new SqlParameter("@conversionrules", SqlDbType.Int),
                                        new SqlParameter("@excellent", SqlDbType.Decimal),
                                        new SqlParameter("@good", SqlDbType.Decimal),
                                        new SqlParameter("@normal", SqlDbType.Decimal),
                                        new SqlParameter("@poor", SqlDbType.Decimal),
                                        new SqlParameter("@bad", SqlDbType.Decimal),
                                        new SqlParameter("@fullscore", SqlDbType.Decimal),               
            };

            try
            {
                // Values are bound inside the try, so a null Examinfo or Subinfo is caught and
                // reported as errorcode 1 rather than thrown.
                parameters[0].Value = examsubInfo.Examinfo.Exid;
                parameters[1].Value = examsubInfo.Subinfo.Subid;
                parameters[2].Value = examsubInfo.Inputtype;
                parameters[3].Value = examsubInfo.Inputuser;
                parameters[4].Value = examsubInfo.Exdate;
                parameters[5].Value = examsubInfo.Conversionrules;
                parameters[6].Value = examsubInfo.Excellent;
                parameters[7].Value = examsubInfo.Good;
                parameters[8].Value = examsubInfo.Normal;
                parameters[9].Value = examsubInfo.Poor;
                // Bad is the only value here that is mapped to DBNull when null, so an empty bad
                // threshold is stored as NULL; the other values are assigned as they are.
                parameters[10].Value = examsubInfo.Bad == null ? (object)DBNull.Value : examsubInfo.Bad;
                parameters[11].Value = examsubInfo.Fullscore;

                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                // Zero affected rows means there is no row for this exam and subject; it is
                // reported with errorcode 1, the same code as an exception.
                if (res > 0)
                {
                    return true;
                }
                else
                {
                    errorcode = 1;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorcode = 1;
                return false;
            }
        }


        /// <summary>
        /// 设置批次分数线
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool AddBatchLine(ExamsubInfo examsubInfo, out int errorcode)
        {
            errorcode = 0;
            // Writes the three batch cut-off lines of one exam subject; like Add, it changes an
            // existing row only.
            string strSql = "update [tab_exam.subject] set firstbatchline=@firstbatchline, secondbatchline=@secondbatchline,"
                            + "threebatchline=@threebatchline where exid=@exid and subid=@subid";
            SqlParameter[] parameters = { 
                                        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@firstbatchline", SqlDbType.Decimal),
                                        new SqlParameter("@secondbatchline", SqlDbType.Decimal),
                                        new SqlParameter("@threebatchline", SqlDbType.Decimal),          
            };

            try
            {
                parameters[0].Value = examsubInfo.Examinfo.Exid;
                parameters[1].Value = examsubInfo.Subinfo.Subid;
                // Each null line is written as DBNull, so passing null clears that line in the
                // table instead of keeping the old value.
                parameters[2].Value = examsubInfo.FirstBatchLine == null ? (object)DBNull.Value : examsubInfo.FirstBatchLine;
                parameters[3].Value = examsubInfo.SecondBatchLine == null ? (object)DBNull.Value : examsubInfo.SecondBatchLine;
                parameters[4].Value = examsubInfo.ThreeBatchLine == null ? (object)DBNull.Value : examsubInfo.ThreeBatchLine;

                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                // errorcode 1 covers both a missing row and an exception.
                if (res > 0)
                {
                    return true;
                }
                else
                {
                    errorcode = 1;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorcode = 1;
                return false;
            }
        }


        /// <summary>
        /// 上传试卷文件
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool AddOrUpdateExampaper(ExamsubInfo examsubInfo, ref string path)
        {
            // The old value is read first and the update runs second; swapping them would hand the
            // caller the new file path instead of the previous one.
            string strSql1 = "select exampaper from [tab_exam.subject] where exid=@exid and subid=@subid";
            string strSql2 = @"update [tab_exam.subject] set 
                                    exampaper=@exampaper
                                    where exid=@exid and subid=@subid";

            SqlParameter[] parameters ={
                                        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@exampaper", SqlDbType.VarChar, 250)
                };

            try
            {
                parameters[0].Value = examsubInfo.Examinfo.Exid;
                parameters[1].Value = examsubInfo.Subinfo.Subid;
                // The select ignores the extra @exampaper parameter, so one array serves both
                // statements.
                parameters[2].Value = examsubInfo.Exampaper;           
                // ExecuteScalar yields null when no row matches, and path then keeps whatever the
                // caller passed in; a row holding NULL yields DBNull, which Convert.ToString turns
                // into an empty string.
                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);               
                // The number of updated rows is not checked, so the method returns true even when
                // no row matches exid and subid.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                if (obj != null)
                {
                    path = Convert.ToString(obj);
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure path is left as passed in, because it is assigned only after both
                // statements succeed.
                return false;
            }
        }


        /// <summary>
        /// 上传双向细目表文件
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool AddOrUpdateTwowaytable(ExamsubInfo examsubInfo, ref string path)
        {
            // Same read-then-update pattern as AddOrUpdateExampaper, applied to the twowaytable
            // column; path receives the value stored before the update.
            string strSql1 = "select twowaytable from [tab_exam.subject] where exid=@exid and subid=@subid";
            string strSql2 = @"update [tab_exam.subject] set 
                                    twowaytable=@twowaytable 
                                    where exid=@exid and subid=@subid";

            SqlParameter[] parameters ={
                                        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@twowaytable", SqlDbType.VarChar, 250)
                };

            try
            {
                parameters[0].Value = examsubInfo.Examinfo.Exid;
                parameters[1].Value = examsubInfo.Subinfo.Subid;
                parameters[2].Value = examsubInfo.Twowaytable;
                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                // The update's row count is not checked, so only an exception gives false.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                if (obj != null)
                {
                    path = Convert.ToString(obj);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// 上传其他文件
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool AddOrUpdateOtherfiles(ExamsubInfo examsubInfo, ref string path)
        {
            // Same pattern again for the otherfiles column; the previous value goes back to the
            // caller in path.
            string strSql1 = "select otherfiles from [tab_exam.subject] where exid=@exid and subid=@subid";
            string strSql2 = @"update [tab_exam.subject] set  
                                    otherfiles=@otherfiles
                                    where exid=@exid and subid=@subid";

            SqlParameter[] parameters ={
                                        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@otherfiles", SqlDbType.VarChar, 250)
                };

            try
            {
                parameters[0].Value = examsubInfo.Examinfo.Exid;
                parameters[1].Value = examsubInfo.Subinfo.Subid;
                parameters[2].Value = examsubInfo.Otherfiles;
                object obj = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);
                // As above, path changes only when a row existed before the update.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                if (obj != null)
                {
                    path = Convert.ToString(obj);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// 需要从功能清单表：[tab_exam.subject]中插入数据，
        /// 又需要从课本分档线表：[tab_scoreinterval] 中插入数据
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <returns></returns>
        public bool AddSimple(ExamsubInfo examsubInfo, out int errorcode)
        {
            // Creates the row for one exam and subject and then seeds its score intervals;
            // errorcode is 1 when the pair already exists, and 2 when the insert affects no row or
            // any step throws.
            errorcode = 0;
            // A second call for the same exam and subject pair stops at this count with errorcode
            // 1.
            string find = "select count(exid) from [tab_exam.subject] where exid=@exid and subid=@subid";
            string strSql1 = @"insert into [tab_exam.subject] (exid, exname, subid, subname, fullscore) 
                                values (@exid, @exname, @subid, @subname, @fullscore)";
            // Copies the [tab_scoreinterval] rows stored under the constant exid in the WHERE
            // clause, for the same subject and full score, and writes them again under the new
            // exam's exid; the other columns are copied unchanged.
            string strSql2 = @"insert into [tab_scoreinterval] (insvalue, inevalue, intype, exid, fullscore, 
                                subid, seq, inname) select insvalue, inevalue, intype, @exid, fullscore, 
                                subid, seq, inname from [tab_scoreinterval] where exid='00000000-0000-0000-0000-000000000000' and 
                                subid=@subid and fullscore=@fullscore";
            // All five parameters go to each of the three statements; the find and copy queries
            // use only the ones they name.
            SqlParameter[] parameters = { 
                                        new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@exname", SqlDbType.VarChar, 250),
                                        new SqlParameter("@subid", SqlDbType.UniqueIdentifier),
                                        new SqlParameter("@subname", SqlDbType.VarChar, 250),
                                        new SqlParameter("@fullscore", SqlDbType.Decimal)
                                      
            };

            try
            {
                parameters[0].Value = examsubInfo.Examinfo.Exid;
                parameters[1].Value = examsubInfo.Examinfo.Exname;
                parameters[2].Value = examsubInfo.Subinfo.Subid;
                parameters[3].Value = examsubInfo.Subinfo.Subname;
                // fullscore is also what selects the stored intervals in strSql2, so a subject
                // whose full score matches none of them gets no intervals.
                parameters[4].Value = examsubInfo.Fullscore;

                object objEx = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, find, parameters);
                if (Convert.ToInt32(objEx) > 0)
                {
                    errorcode = 1;
                    return false;
                }
                // The interval copy runs only after the subject row has been inserted.
                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql1, parameters);                   
                if (res > 0)
                {
                    //分数段
                    SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql2, parameters);
                    return true;
                }           
                else
                {
                    // This branch means the insert reported no affected rows, and the interval
                    // copy is skipped.
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorcode = 2;
                return false;
            }

        }
        

        /// <summary>
        /// 根据考试ID获取[tab_exam.subject]表中考试科目信息（考试科目列表），此表为功能清单表。。。
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetExamsubByExid(ref IList<ExamsubInfo> list, Guid exid, out int errorcode)
        {
            // Lists every subject row of one exam, appending one ExamsubInfo per row to the
            // caller's list without clearing it.
            errorcode = 0;
            // The reader takes columns by position, so dr[0] to dr[15] must follow this select
            // list; otherfiles and the three batch lines are not selected here, unlike in
            // GetExamsubInfoByEsid.
            string strSql = @"select exid, exname, subid, subname, inputtype, fullscore, inputuser, 
                                exdate, exampaper, twowaytable, conversionrules, excellent, good,
                                normal, poor, bad from [tab_exam.subject] where exid=@exid";
            SqlParameter[] parameters = { new SqlParameter("@exid", SqlDbType.UniqueIdentifier) };
            parameters[0].Value = exid;
            SqlDataReader dr = null;
            try
            {
                // The reader is opened inside the try, so a failing query returns false with
                // errorcode 1 instead of throwing.
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                while (dr.Read())
                {
                    ExamsubInfo examsubInfo = new ExamsubInfo();
                    // Writes into the Examinfo and Subinfo objects of the new ExamsubInfo; if
                    // either were null, the exception would be caught and reported as errorcode 1.
                    examsubInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(dr[0]));
                    examsubInfo.Examinfo.Exname = Convert.ToString(dr[1]);
                    examsubInfo.Subinfo.Subid = Guid.Parse(Convert.ToString(dr[2]));
                    examsubInfo.Subinfo.Subname = Convert.ToString(dr[3]);
                    // Each nullable column is copied only when it is not DBNull, so a NULL leaves
                    // that property at the value a new ExamsubInfo starts with.
                    if (!DBNull.Value.Equals(dr[4]))
                    {
                        examsubInfo.Inputtype = Convert.ToInt32(dr[4]);
                    }
                    if (!DBNull.Value.Equals(dr[5]))
                    {
                        examsubInfo.Fullscore = Convert.ToDecimal(dr[5]);
                    }
                    if (!DBNull.Value.Equals(dr[6]))
                    {
                        examsubInfo.Inputuser = Convert.ToInt32(dr[6]);
                    }
                    if (!DBNull.Value.Equals(dr[7]))
                    {
                        examsubInfo.Exdate = Convert.ToDateTime(dr[7]);
                    }
                    if (!DBNull.Value.Equals(dr[8]))
                    {
                        examsubInfo.Exampaper = Convert.ToString(dr[8]);
                    }
                    if (!DBNull.Value.Equals(dr[9]))
                    {
                        examsubInfo.Twowaytable = Convert.ToString(dr[9]);
                    }
                    if (!DBNull.Value.Equals(dr[10]))
                    {
                        examsubInfo.Conversionrules = Convert.ToInt32(dr[10]);
                    }
                    if (!DBNull.Value.Equals(dr[11]))
                    {
                        examsubInfo.Excellent = Convert.ToDecimal(dr[11]);
                    }
                    if (!DBNull.Value.Equals(dr[12]))
                    {
                        examsubInfo.Good = Convert.ToDecimal(dr[12]);
                    }
                    if (!DBNull.Value.Equals(dr[13]))
                    {
                        examsubInfo.Normal = Convert.ToDecimal(dr[13]);
                    }
                    if (!DBNull.Value.Equals(dr[14]))
                    {
                        examsubInfo.Poor = Convert.ToDecimal(dr[14]);
                    }
                    if (!DBNull.Value.Equals(dr[15]))
                    {
                        examsubInfo.Bad = Convert.ToDecimal(dr[15]);
                    }
                    list.Add(examsubInfo);
                }
                // An exam with no subjects still succeeds: the list is unchanged and errorcode is
                // 0.
                errorcode = 0;
                return true;
            }
            catch (Exception ex)
            {
                // A failure partway through returns false, but the rows read before it stay in the
                // list.
                errorcode = 1;
                return false;
            } 
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

         
        /// <summary>
        /// 根据考试科目ID，获取考试科目，[tab_exam.subject]表为  成绩管理功能清单表
        /// </summary>
        /// <param name="examsubInfo"></param>
        /// <param name="exid"></param>
        /// <param name="subid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetExamsubInfoByEsid(ref ExamsubInfo examsubInfo, Guid exid, Guid subid, out int errorcode)
        {
            // Fills the caller's ExamsubInfo in place from the row keyed by exid and subid; the
            // ref object must already exist, because its properties are written directly.
            errorcode = 0;
            // Selects 20 columns, the 16 of GetExamsubByExid plus otherfiles and the three batch
            // lines, which are read below by position 0 to 19.
            string strSql = @"select exid, exname, subid, subname, inputtype, fullscore, inputuser, 
                                exdate, exampaper, twowaytable, conversionrules, excellent, good,
                                normal, poor, bad, otherfiles, firstbatchline, secondbatchline, threebatchline
                                from [tab_exam.subject] where exid=@exid and subid=@subid";
            SqlParameter[] parameters ={ 
                                       new SqlParameter("@exid", SqlDbType.UniqueIdentifier),
                                       new SqlParameter("@subid", SqlDbType.UniqueIdentifier),  
            };
            parameters[0].Value = exid;
            parameters[1].Value = subid;

            SqlDataReader dr = null;
            try
            {
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                // Only the first row is read, and any further rows are ignored.
                if (dr.Read())
                {
                    examsubInfo.Examinfo.Exid = Guid.Parse(Convert.ToString(dr[0]));
                    examsubInfo.Examinfo.Exname = Convert.ToString(dr[1]);
                    examsubInfo.Subinfo.Subid = Guid.Parse(Convert.ToString(dr[2]));
                    examsubInfo.Subinfo.Subname = Convert.ToString(dr[3]);
                    // NULL columns leave the matching property as the caller set it, so old values
                    // on a reused object are not cleared.
                    if (!DBNull.Value.Equals(dr[4]))
                    {
                        examsubInfo.Inputtype = Convert.ToInt32(dr[4]);
                    }
                    if (!DBNull.Value.Equals(dr[5]))
                    {
                        examsubInfo.Fullscore = Convert.ToDecimal(dr[5]);
                    }
                    if (!DBNull.Value.Equals(dr[6]))
                    {
                        examsubInfo.Inputuser = Convert.ToInt32(dr[6]);
                    }
                    if (!DBNull.Value.Equals(dr[7]))
                    {
                        examsubInfo.Exdate = Convert.ToDateTime(dr[7]);
                    }
                    if (!DBNull.Value.Equals(dr[8]))
                    {
                        examsubInfo.Exampaper = Convert.ToString(dr[8]);
                    }
                    if (!DBNull.Value.Equals(dr[9]))
                    {
                        examsubInfo.Twowaytable = Convert.ToString(dr[9]);
                    }
                    if (!DBNull.Value.Equals(dr[10]))
                    {
                        examsubInfo.Conversionrules = Convert.ToInt32(dr[10]);
                    }
                    if (!DBNull.Value.Equals(dr[11]))
                    {
                        examsubInfo.Excellent = Convert.ToDecimal(dr[11]);
                    }
                    if (!DBNull.Value.Equals(dr[12]))
                    {
                        examsubInfo.Good = Convert.ToDecimal(dr[12]);
                    }
                    if (!DBNull.Value.Equals(dr[13]))
                    {
                        examsubInfo.Normal = Convert.ToDecimal(dr[13]);
                    }
                    if (!DBNull.Value.Equals(dr[14]))
                    {
                        examsubInfo.Poor = Convert.ToDecimal(dr[14]);
                    }
                    if (!DBNull.Value.Equals(dr[15]))
                    {
                        examsubInfo.Bad = Convert.ToDecimal(dr[15]);
                    }
                    if (!DBNull.Value.Equals(dr[16]))
                    {
                        examsubInfo.Otherfiles = Convert.ToString(dr[16]);
                    }
                    if (!DBNull.Value.Equals(dr[17]))
                    {
                        examsubInfo.FirstBatchLine = Convert.ToDecimal(dr[17]);
                    }
                     if (!DBNull.Value.Equals(dr[18]))
                    {
                        examsubInfo.SecondBatchLine = Convert.ToDecimal(dr[18]);
                    }
                     if (!DBNull.Value.Equals(dr[19]))
                    {
                        examsubInfo.ThreeBatchLine = Convert.ToDecimal(dr[19]);
                    }
                    return true;
                }
                else
                {
                    // No matching row gives errorcode 1 and false, the same result as an
                    // exception, so the caller cannot tell the two apart by the code.
                    errorcode = 1;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorcode = 1;
                return false;
            } 
            finally
            {
                if (dr != null)
                {
                    // The reader is closed on every path, including the returns inside the try.
                    dr.Close();
                }
            }
        }


        #endregion
    }
}
