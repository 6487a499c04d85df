/*
 * Reads and writes composite-subject settings in tab_compositesubject through SQLHelper. Each
 * composite subject of an exam is stored as one row per member subject, and the rows are keyed by
 * exam id and composite name. AddSimple creates those rows in one transaction, and Add and
 * AddBatchLine then update the score settings and batch lines on every row of that composite.
 * GetCompositesubByExid and GetExamsubInfoByComsubname read them back: they group the shared
 * columns into one CompositesubInfo and then run a second query that fills its Sublist from the
 * member rows. Each method returns a bool and an errorcode out value that is 0 on success, and
 * exceptions raised inside their try blocks become a code instead of propagating.
 */
using System;
using System.Collections.Generic;
using IDAL;
using Entity;
using System.Data.SqlClient;
using System.Data;
using DBUtility;

namespace SQLServerDAL
{
    /// <summary>
    /// 组合科目DAL
    /// </summary>
    public class CompositesubDAL : ICompositesubDAL
    {
        /// <summary>
        /// 更新组合科目设置（整体）
        /// </summary>
        /// <param name="comsubInfo"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool Add(CompositesubInfo comsubInfo, out int errorcode)
        {
            errorcode = 0;

            // The where clause matches every member row of the composite, so the same settings are
            // written to all of them. A composite with three member subjects gets three rows
            // updated and res is 3.
            string sql = @"update [tab_compositesubject] set compositesubname=@compositesubname,
                                conversionrules=@conversionrules, excellent=@excellent,compositefullscore=@compositefullscore,
                                good=@good, normal=@normal, poor=@poor, bad=@bad where exid=@exid and compositesubname=@compositesubname";

            // Parameters are bound by name, so their order in this array does not have to follow
            // their order in the SQL text.
            SqlParameter[] para = 
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@conversionrules",SqlDbType.Int),
                new SqlParameter("@excellent",SqlDbType.Decimal),
                new SqlParameter("@good",SqlDbType.Decimal),
                new SqlParameter("@normal",SqlDbType.Decimal),
                new SqlParameter("@poor",SqlDbType.Decimal),
                new SqlParameter("@bad",SqlDbType.Decimal),
                new SqlParameter("@compositefullscore",SqlDbType.Decimal),
                new SqlParameter("@compositesubname",SqlDbType.VarChar,250)
            };
            try
            {
                para[0].Value = comsubInfo.Exid;
                para[1].Value = comsubInfo.Conversionrules;
                para[2].Value = comsubInfo.Excellent;
                para[3].Value = comsubInfo.Good;
                para[4].Value = comsubInfo.Normal;
                para[5].Value = comsubInfo.Poor;
                // Bad is nullable, and null is stored as a database NULL rather than skipped, so
                // it clears any earlier value.
                para[6].Value = comsubInfo.Bad.HasValue ? comsubInfo.Bad : Convert.DBNull;
                para[7].Value = comsubInfo.Compositefullscore;
                para[8].Value = comsubInfo.Compositesubname;
                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, para);
                // Zero rows means no composite with this exam id and name exists. That case
                // returns false with errorcode 1, the same code that an exception gives.
                if (res > 0)
                {
                    return true;
                }
                errorcode = 1;
                return false;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
        }

        /// <summary>
        /// 添加批次线
        /// </summary>
        /// <param name="comsubInfo"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool AddBatchLine(CompositesubInfo comsubInfo, out int errorcode)
        {
            errorcode = 0;

            // The update keys on exid and composite name like Add, so the three batch lines land
            // on every member row of the composite.
            string sql = @"update [tab_compositesubject] set firstbatchline=@firstbatchline, secondbatchline=@secondbatchline,
                                threebatchline=@threebatchline where exid=@exid and compositesubname=@subname";

            SqlParameter[] para = 
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@subname",SqlDbType.VarChar),
                new SqlParameter("@firstbatchline",SqlDbType.Decimal),
                new SqlParameter("@secondbatchline",SqlDbType.Decimal),
                new SqlParameter("@threebatchline",SqlDbType.Decimal)
            };
            try
            {
                para[0].Value = comsubInfo.Exid;
                para[1].Value = comsubInfo.Compositesubname;
                // Each batch line that is null is written as a database NULL. Passing null
                // therefore clears that line instead of leaving it unchanged.
                para[2].Value = comsubInfo.FirstBatchLine.HasValue ? comsubInfo.FirstBatchLine : Convert.DBNull;
                para[3].Value = comsubInfo.SecondBatchLine.HasValue ? comsubInfo.SecondBatchLine : Convert.DBNull;
                para[4].Value = comsubInfo.ThreeBatchLine.HasValue ? comsubInfo.ThreeBatchLine : Convert.DBNull;
                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, para);
                if (res > 0)
                {
                    return true;
                }
                errorcode = 1;
                return false;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
        }

        /// <summary>
        /// 添加简易版（仅添加组合科目名称）
        /// </summary>
        /// <param name="comsubInfo"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool AddSimple(CompositesubInfo comsubInfo, out int errorcode)
        {
            errorcode = 0;

            // Counts the rows that already exist for this exam and composite name, so that a name
            // is not created twice for the same exam.
            string sqlSelect = @"select count(exid) from [tab_compositesubject]
                                where exid=@exid and compositesubname=@compositesubname";

            string sqlInsert = @"insert into [tab_compositesubject] (exid, exname, subid,
                                subname, compositesubname, fullscore, compositefullscore
                                ) values (@exid, @exname, @subid, @subname, @compositesubname,
                                @fullscore, @compositefullscore)";

            // This one array serves both the count query and every insert. The count uses only
            // @exid and @compositesubname.
            SqlParameter[] para = 
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@exname",SqlDbType.VarChar,250),
                new SqlParameter("@subid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@subname",SqlDbType.VarChar,250),
                new SqlParameter("@compositesubname",SqlDbType.VarChar,250),
                new SqlParameter("@fullscore",SqlDbType.Decimal),
                new SqlParameter("@compositefullscore",SqlDbType.Decimal),
            };
            para[0].Value = comsubInfo.Exid;
            para[1].Value = comsubInfo.Exname;
            // The member-specific values start as NULL. The loop below overwrites them for each
            // subject before each insert.
            para[2].Value = Convert.DBNull;
            para[3].Value = Convert.DBNull;
            para[4].Value = comsubInfo.Compositesubname;
            para[5].Value = Convert.DBNull;
            para[6].Value = comsubInfo.Compositefullscore;
                
            SqlConnection myConnection = null;
            SqlTransaction myTransaction = null;
            
            try
            {
                myConnection = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                myConnection.Open();
                // The duplicate check and all the inserts run on one transaction, so a failure
                // part-way leaves none of this composite's rows behind.
                myTransaction = myConnection.BeginTransaction();
                // A count above zero means the name is already used in this exam. The method
                // returns errorcode 1 without inserting, and the finally block still closes the
                // connection.
                if (Convert.ToInt32(SQLHelper.ExecuteScalar(myTransaction,CommandType.Text, sqlSelect, para)) > 0)
                {
                    errorcode = 1;
                    return false;
                }
                // Each member subject becomes one row that repeats exid, exname, compositesubname
                // and compositefullscore. Three subjects give three rows. If Sublist is empty,
                // nothing is inserted and the commit still returns true.
                foreach (SubInfo sub in comsubInfo.Sublist)
                {
                    para[2].Value = sub.Subid;
                    para[3].Value = sub.Subname;
                    // A member without a full score is stored as NULL. The readers below turn that
                    // NULL back into an empty Fullscore.
                    para[5].Value = sub.Fullscore.HasValue ? sub.Fullscore : Convert.DBNull;
                    SQLHelper.ExecuteNonQuery(myTransaction,CommandType.Text, sqlInsert, para);
                }
                myTransaction.Commit();
                return true;
            }
            catch (Exception)
            {
                // The transaction can be null when opening the connection or beginning the
                // transaction throws.
                if (myTransaction != null)
                    myTransaction.Rollback();
                // Error code 2 marks an exception in this method and is distinct from code 1,
                // which means the duplicate name.
                errorcode = 2;
                return false;
            }
            finally
            {
                // The connection is opened here rather than by SQLHelper, so this block is the
                // place that closes it on every exit path.
                if (myConnection != null && myConnection.State == ConnectionState.Open)
                    myConnection.Close();
            }
        }

        /// <summary>
        /// 根据考试id查询组合科目列表
        /// </summary>
        /// <param name="list"></param>
        /// <param name="exid"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetCompositesubByExid(ref IList<CompositesubInfo> list, Guid exid, out int errorcode)
        {
            errorcode = 0;
            // Grouping on the shared columns collapses the member rows into one result row per
            // composite, provided those columns agree across its rows.
            string sqlsub = @"select exid, exname, compositesubname, compositefullscore from [tab_compositesubject] where exid=@exid group by exid, exname, compositesubname, compositefullscore";

            string sqlcom = @"select subid, subname, fullscore from [tab_compositesubject] where exid=@exid and compositesubname=@compositesubname";

            // The name parameter starts as NULL because the first query does not use it. It is set
            // for each composite inside the loop.
            SqlParameter[] para = 
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@compositesubname",SqlDbType.VarChar,250)
            };
            para[0].Value = exid;
            para[1].Value = Convert.DBNull;
            SqlDataReader dr = null;
            SqlDataReader reader = null;
            try
            {
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlsub, para);
                // For each composite, the method opens a second reader on its own query to gather
                // the member subjects.
                while (dr.Read())
                {
                    string exname = Convert.ToString(dr[1]);
                    string comsubname = Convert.ToString(dr[2]);
                    // Convert.ToDecimal throws on a NULL full score. The catch then returns
                    // errorcode 1, and any composites already added stay in the list.
                    decimal fullscore = Convert.ToDecimal(dr[3]);
                    // The caller's list is appended to, never cleared. Earlier contents remain and
                    // come before the new entries.
                    CompositesubInfo comsubInfo = new CompositesubInfo();
                    comsubInfo.Exid = exid;
                    comsubInfo.Exname = exname;
                    comsubInfo.Compositesubname = comsubname;
                    comsubInfo.Compositefullscore = fullscore;

                    para[1].Value = comsubname;
                    reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlcom, para);
                    while (reader.Read())
                    {
                        // The subid value is turned into text and parsed back into a Guid, so a
                        // NULL there throws and ends the read with errorcode 1.
                        Guid subid = Guid.Parse(Convert.ToString(reader[0]));
                        string name = Convert.ToString(reader[1]);
                        // A member stored without a full mark (NULL) keeps Fullscore empty.
                        decimal? score = DBNull.Value.Equals(reader[2]) ? (decimal?)null : decimal.Parse(Convert.ToString(reader[2]));
                        SubInfo sub = new SubInfo();
                        sub.Subid = subid;
                        sub.Subname = name;
                        sub.Fullscore = score;
                        comsubInfo.Sublist.Add(sub);
                    }
                    // Each member reader is closed before the next composite's reader is opened.
                    // The finally block closes the last one again if the loop broke off.
                    reader.Close();
                    list.Add(comsubInfo);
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
                if (dr != null)
                {
                    dr.Close();
                }
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 根据考试id和组合名称查询考试各科
        /// </summary>
        /// <param name="comsubInfo"></param>
        /// <param name="exid"></param>
        /// <param name="comsubname"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GetExamsubInfoByComsubname(ref CompositesubInfo comsubInfo, Guid exid, string comsubname, out int errorcode)
        {
            errorcode = 0;

            // Grouping on every setting column returns one row per distinct set of settings. Only
            // the first row is read below, so if the member rows differ in their settings, only
            // one set is loaded.
            string sqlcom = @"select exid, exname, compositesubname, compositefullscore,
                                    conversionrules, excellent, good, normal, poor, bad, firstbatchline, secondbatchline, threebatchline from [tab_compositesubject] where exid=@exid and compositesubname=@compositesubname group by exid, exname, compositesubname, compositefullscore,
                                    conversionrules, excellent, good, normal, poor, bad, firstbatchline, secondbatchline, threebatchline";

            string sqlsub = @"select subid, subname, fullscore from [tab_compositesubject] where exid=@exid and compositesubname=@compositesubname";

            SqlParameter[] para = 
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("compositesubname",SqlDbType.VarChar,250)
            };

            para[0].Value = exid;
            para[1].Value = comsubname;

            SqlDataReader dr = null;
            SqlDataReader drsub = null;
            try
            {
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlcom, para);
                // If no row matches, the method returns true and comsubInfo is left exactly as the
                // caller passed it.
                if (dr.Read())
                {
                    string exname = Convert.ToString(dr[1]);
                    string cname = Convert.ToString(dr[2]);
                    decimal fscore = Convert.ToDecimal(dr[3]);

                    // The passed-in object is filled in place rather than replaced, which is why
                    // it is taken by ref.
                    comsubInfo.Exid = exid;
                    comsubInfo.Exname = exname;
                    comsubInfo.Compositesubname = cname;
                    comsubInfo.Compositefullscore = fscore;
                    // Each optional column is assigned only when it is not NULL. Otherwise the
                    // property keeps whatever value the caller's object already had.
                    if (!Convert.DBNull.Equals(dr[4]))
                        comsubInfo.Conversionrules = Convert.ToInt32(dr[4]);
                    if (!Convert.DBNull.Equals(dr[5]))
                        comsubInfo.Excellent = Convert.ToInt32(dr[5]);
                    if (!Convert.DBNull.Equals(dr[6]))
                        comsubInfo.Good = Convert.ToInt32(dr[6]);
                    if (!Convert.DBNull.Equals(dr[7]))
                        comsubInfo.Normal = Convert.ToInt32(dr[7]);
                    if (!Convert.DBNull.Equals(dr[8]))
                        comsubInfo.Poor = Convert.ToInt32(dr[8]);
                    if (!Convert.DBNull.Equals(dr[9]))
                        comsubInfo.Bad = Convert.ToInt32(dr[9]);
                    // The batch lines are read with Convert.ToDecimal, so unlike the grade
                    // thresholds above they keep their fractional part.
                    if (!Convert.DBNull.Equals(dr[10]))
                        comsubInfo.FirstBatchLine = Convert.ToDecimal(dr[10]);
                    if (!Convert.DBNull.Equals(dr[11]))
                        comsubInfo.SecondBatchLine = Convert.ToDecimal(dr[11]);
                    if (!Convert.DBNull.Equals(dr[12]))
                        comsubInfo.ThreeBatchLine = Convert.ToDecimal(dr[12]);

                    // The member query uses the composite name exactly as the database returned
                    // it.
                    para[1].Value = cname;
                    drsub = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlsub, para);
                    while (drsub.Read())
                    {
                        Guid subid = Guid.Parse(Convert.ToString(drsub[0]));
                        string subname = Convert.ToString(drsub[1]);
                        // A NULL full score stays null, which matches the way AddSimple stores a
                        // member that has no score.
                        decimal? subscore = DBNull.Value.Equals(drsub[2]) ? (decimal?)null : decimal.Parse(Convert.ToString(drsub[2]));

                        SubInfo sub = new SubInfo();
                        sub.Subid = subid;
                        sub.Subname = subname;
                        sub.Fullscore = subscore;
                        // Members are appended to the existing Sublist, so any subjects already in
                        // the caller's object remain ahead of these.
                        comsubInfo.Sublist.Add(sub);
                    }
                }
                // True is returned both when a composite is found and when nothing matched. The
                // caller tells the two apart from the object's contents.
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
            finally
            {
                // Both readers are closed here whichever path exits the try block, including the
                // no-match path where drsub was never opened.
                if (dr != null)
                {
                    dr.Close();
                }
                if (drsub != null)
                {
                    drsub.Close();
                }
            }
        }
    }
}
