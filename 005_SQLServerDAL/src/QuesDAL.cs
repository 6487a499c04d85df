/*
 * Stores and reads the question breakdown of one exam subject in [tab_exam.subject.question].
 * Saving replaces the rows: one delete for the exam and subject, then an insert for each distinct
 * question, all in a read-committed transaction that rolls back on any error. A separate delete
 * clears an exam subject without a transaction. The read returns the questions ordered by primary
 * question number, then sub question number. Failures are reported as false, with errorcode 1 on
 * the two write paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using DBUtility;

using Entity;

namespace SQLServerDAL
{
    public class QuesDAL : IDAL.IQuesDAL 
    {
        /// <summary>
        /// The list is only read despite the ref modifier; the caller's list is neither
        /// deduplicated nor reassigned.
        /// </summary>
        public bool AddOrUpdate(ref IList<QuesInfo> list, out int errorcode)
        {
            errorcode = 0;
            string strSqlDel = "delete from [tab_exam.subject.question] where exid=@exid and subid=@subid";
            string strSqlAdd = @"insert into [tab_exam.subject.question] (exid, subid, primaryQuestionSeq,
                                subQuestionSeq, questionType, questionScore, knowledgeBlock, knowledgePoint,
                                abilityLevel, expectRate) values (@exid, @subid, @primaryQuestionSeq,
                                @subQuestionSeq, @questionType, @questionScore, @knowledgeBlock, @knowledgePoint,
                                @abilityLevel, @expectRate)";

            SqlParameter[] coms =
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@subid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@primaryQuestionSeq",SqlDbType.Int),
                new SqlParameter("@subQuestionSeq",SqlDbType.Int),
                new SqlParameter("@questionType", SqlDbType.VarChar,50),
                new SqlParameter("@questionScore", SqlDbType.Decimal),
                new SqlParameter("@knowledgeBlock",SqlDbType.VarChar,250),
                new SqlParameter("@knowledgePoint",SqlDbType.VarChar,250),
                new SqlParameter("@abilityLevel",SqlDbType.VarChar,50),
                new SqlParameter("@expectRate",SqlDbType.Decimal)
            };

            // Duplicates are removed with the Comparint comparer. Distinct is deferred, so the
            // filtering runs while the loop enumerates it, inside the try.
            IEnumerable<QuesInfo> listTemp = list.Distinct(new Comparint());

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            conn.Open();
            SqlTransaction sqlTrans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
            try
            {
                // count makes the delete run once, just before the first insert, keyed by the exid
                // and subid of the first distinct item; later items are only inserted. With an
                // empty list neither statement runs and the transaction commits with no change.
                int count = 0;
                foreach (QuesInfo m in listTemp)
                {
                    coms[0].Value = m.Examsubinfo.Examinfo.Exid;
                    coms[1].Value = m.Examsubinfo.Subinfo.Subid;
                    coms[2].Value = m.PrimaryQuestionSeq;
                    coms[3].Value = m.SubQuestionSeq;
                    coms[4].Value = m.QuestionType;
                    coms[5].Value = m.QuestionScore;
                    coms[6].Value = m.KnowledgeBlock;
                    coms[7].Value = m.KnowledgePoint;
                    coms[8].Value = m.AbilityLevel;
                    coms[9].Value = m.ExpectRate;

                    //执行删除操作
                    if (count == 0)                    
                    {
                        // The delete gets the full ten-parameter array. Only @exid and @subid are
                        // referenced, and the other parameters are sent but unused.
                        SQLHelper.ExecuteNonQuery(sqlTrans, CommandType.Text, strSqlDel, coms);
                        ++count;
                    }
                    //执行插入操作
                    SQLHelper.ExecuteNonQuery(sqlTrans, CommandType.Text, strSqlAdd, coms);
                }
                sqlTrans.Commit();
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                sqlTrans.Rollback();
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }

        }

        /// <summary>
        /// Runs a single delete on its own connection through SQLHelper, with no transaction. It
        /// returns false with errorcode 1 on any exception, and returns true even when the exam
        /// subject has no questions.
        /// </summary>
        public bool Delete(Guid exid, Guid subid, out int errorcode)
        {
            errorcode = 0;
            string strSql = "delete from [tab_exam.subject.question] where exid=@exid and subid=@subid";
            SqlParameter[] coms =
            {
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@subid",SqlDbType.UniqueIdentifier)
            };
            
            try
            {
                coms[0].Value = exid;
                coms[1].Value = subid;
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, coms);
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }

        }

        public bool GetList(ref IList<QuesInfo> list, Guid exid, Guid subid)
        {
            string strSql = @"select exid, subid, primaryQuestionSeq,
                                subQuestionSeq, questionType, questionScore, 
                                knowledgeBlock, knowledgePoint,
                                abilityLevel, expectRate from [tab_exam.subject.question]
                                where exid=@exid and subid=@subid order by primaryQuestionSeq, subQuestionSeq";

            // Parameters are matched by name, so listing @subid before @exid does not change the
            // binding.
            SqlParameter[] coms =
            {
                new SqlParameter("@subid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@exid",SqlDbType.UniqueIdentifier)
            };

            coms[0].Value = subid;
            coms[1].Value = exid;

            // The reader is opened before the try, so a query or connection failure reaches the
            // caller as an exception instead of false.
            SqlDataReader rows = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, coms);

            try
            {
                while (rows.Read())
                {
                    QuesInfo m = new QuesInfo();
                    // exid and subid come from the arguments rather than from the row; the WHERE
                    // clause guarantees they equal the row's columns.
                    m.Examsubinfo.Examinfo.Exid = exid;
                    m.Examsubinfo.Subinfo.Subid = subid;
                    // Columns are read by their position in the select list. A NULL in any numeric
                    // column makes Convert throw, and the method returns false with the rows read
                    // so far already in the list; NULL text columns become empty strings.
                    m.PrimaryQuestionSeq = Convert.ToInt32(rows[2]);
                    m.SubQuestionSeq = Convert.ToInt32(rows[3]);
                    m.QuestionType = Convert.ToString(rows[4]);
                    m.QuestionScore = Convert.ToDecimal(rows[5]);
                    m.KnowledgeBlock = Convert.ToString(rows[6]);
                    m.KnowledgePoint = Convert.ToString(rows[7]);
                    m.AbilityLevel = Convert.ToString(rows[8]);
                    m.ExpectRate = Convert.ToDecimal(rows[9]);

                    list.Add(m);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (rows != null)
                    rows.Close();
            }
        }
    }
}
