/*
 * Serves chart data for exam analysis pages as plain-text replies. ProcessRequest reads the posted
 * action field and hands the request to one private builder. That builder parses comma-separated
 * GUID lists from the form, asks the BLL layer for a DataTable or for a DataSet of tables, and
 * turns columns into JavaScript-style array literals joined by '|' so the page can split them by
 * position. Text taken from rows or entities mostly passes through JsString, and DBNull numbers
 * mostly become null. Each builder catches any exception and writes empty arrays in place of its
 * reply.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Entity;
using System.Data;
using System.Collections.Generic;

namespace ExameAnalysis.Pages.HttpHandler.Chart
{
    /// <summary>
    /// DealChart 的摘要说明
    /// </summary>
    public class DealChart : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {

        /// <summary>
        /// Routes the request by comparing the posted action with fixed, case-sensitive names.
        /// Putting the literal on the left of Equals means a missing action (null) simply fails
        /// every test instead of throwing. When nothing matches, no body is written, so the caller
        /// gets an empty text/plain reply rather than the empty-array fallbacks the builders use.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            // Set before dispatch so every branch, including the no-match case, is served as plain
            // text even though the bodies hold array-literal text.
            context.Response.ContentType = "text/plain";
            string action = context.Request.Form["action"];
            // The first five actions take one subject through subid and the next five take a
            // subject given by the subname text. The two groups share reply formats action for
            // action, so a change to one builder usually needs the same change in its twin.
            if ("ExamSubjectAnalysisChart.basickpi.vkpi".Equals(action))
            {
                ExamSubjectAnalysisChart_basickpi_vkpi(context);
            }
            else if ("ExamSubjectAnalysisChart.levelkpi".Equals(action))
            {
                ExamSubjectAnalysisChart_levelkpi(context);
            }
            else if ("ExamSubjectAnalysisChart.percentilekpi".Equals(action))
            {
                ExamSubjectAnalysisChart_percentilekpi(context);
            }
            else if ("ExamSubjectAnalysisChart.sikpi".Equals(action))
            {
                ExamSubjectAnalysisChart_sikpi(context);
            }
            else if ("ExamSubjectAnalysisChart.btkpi".Equals(action))
            {
                ExamSubjectAnalysisChart_btkpi(context);
            }
            else if ("ExamCompositeSubjectAnalysisChart.basickpi.vkpi".Equals(action))
            {
                ExamCompositeSubjectAnalysisChart_basickpi_vkpi(context);
            }
            else if ("ExamCompositeSubjectAnalysisChart.levelkpi".Equals(action))
            {
                ExamCompositeSubjectAnalysisChart_levelkpi(context);
            }
            else if ("ExamCompositeSubjectAnalysisChart.percentilekpi".Equals(action))
            {
                ExamCompositeSubjectAnalysisChart_percentilekpi(context);
            }
            else if ("ExamCompositeSubjectAnalysisChart.sikpi".Equals(action))
            {
                ExamCompositeSubjectAnalysisChart_sikpi(context);
            }
            else if ("ExamCompositeSubjectAnalysisChart.btkpi".Equals(action))
            {
                ExamCompositeSubjectAnalysisChart_btkpi(context);
            }
            else if ("StudentTrackingAnalysisChart.kpi".Equals(action))
            {
                // The four tracking actions share one three-field reply shape: column labels,
                // series names, and one value array per series.
                StudentTrackingAnalysisChart_kpi(context);
            }
            else if ("StudentCompositeTrackingAnalysisChart.kpi".Equals(action))
            {
                StudentCompositeTrackingAnalysisChart_kpi(context);
            }
            else if ("ClassTrackingAnalysisChart.kpi".Equals(action))
            {
                ClassTrackingAnalysisChart_kpi(context);
            }
            else if ("ClassCompositeTrackingAnalysisChart.kpi".Equals(action))
            {
                ClassCompositeTrackingAnalysisChart_kpi(context);
            }
            else if ("GetExamSomeClassesAllSubjectsScore".Equals(action))
            {
                // The last three actions feed multi-subject charts and a student list; their
                // replies have five, nine and one field respectively.
                GetExamSomeClassesAllSubjectsScore(context);
            }
            else if ("GetExamSomeStudentsAllSubjectsScore".Equals(action))
            {
                GetExamSomeStudentsAllSubjectsScore(context);
            }
            else if ("GetExamstudentByEcids".Equals(action))
            {
                GetExamstudentByEcids(context);
            }

        }


        /// <summary>
        /// 单科分析-班级基本KPI与竖值KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamSubjectAnalysisChart_basickpi_vkpi(HttpContext context)
        {
            try
            {
                // kpi is the name of the DataTable column to chart and is used directly as a row
                // key. A name the table does not have throws inside the row loop, and the reply
                // becomes the empty fallback.
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                // A missing clids field leaves clids null, so Split throws and control lands in
                // the catch. RemoveEmptyEntries drops blank pieces, so 'a,,b,' yields two ids, and
                // an empty string yields an empty array that is still passed on to the lookup.
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Every id must pass Guid.Parse before the lookup runs; one malformed id throws
                // FormatException and the whole request answers with empty arrays.
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // The returned table drives this chart. The DataSet passed by ref is the lookup's
                // second output, and the sikpi builders read that one instead.
                DataTable testTable = BLL.ExamBLL.Instance.GetExamSubjectAnalysisTableByEcsid(ayid, exid, carr_clids, subid, ref table);

                // t1 holds quoted class names and t2 the matching KPI values, appended in the same
                // row order, so position i in both arrays refers to the same row.
                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");

                foreach (DataRow dr in testTable.Rows)
                {
                    // A DBNull class name becomes an empty string before escaping. JsString
                    // escapes quotes and backslashes, so a name containing an apostrophe does not
                    // end the single-quoted literal early.
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    // Numbers go out in their default text form. A DBNull cell becomes the bare
                    // token null, so the value array keeps one slot per class name.
                    t2.AppendFormat("{0},", System.DBNull.Value.Equals(dr[kpi]) ? "null" : dr[kpi]);
                }
                // Every append leaves a trailing comma, which is trimmed only when a row was
                // written. With no rows each builder still holds just '[', and trimming would
                // remove the bracket itself. Example: rows A with 85.5 and B with DBNull give
                // ['A','B']|[85.5,null], while no rows give []|[].
                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");


                // Two fields joined by '|': the class names first, then the values in the same
                // order.
                context.Response.Write(t1.ToString() + "|" + t2.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, whether from a missing form field, an unknown kpi column or a
                // failed lookup, produces two empty arrays so the reply keeps its two-field shape.
                context.Response.Write("[]|[]");
            }
        }

        /// <summary>
        /// 单科分析-班级分数段KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamSubjectAnalysisChart_levelkpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // Uses the same lookup and the same class filter as the basic KPI builder; only
                // the columns read from each row differ.
                DataTable testTable = BLL.ExamBLL.Instance.GetExamSubjectAnalysisTableByEcsid(ayid, exid, carr_clids, subid, ref table);

                StringBuilder t1 = new StringBuilder("[");
                // t2 is a fixed legend of ten labels and is created already closed. Its order
                // matches t3–t7, the five count columns, followed by t8–t12, the five rate
                // columns.
                StringBuilder t2 = new StringBuilder("['优秀数', '良好数', '中等数', '较差数', '极差数','优秀率', '良好率', '中等率', '较差率', '极差率']");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                StringBuilder t5 = new StringBuilder("[");
                StringBuilder t6 = new StringBuilder("[");
                StringBuilder t7 = new StringBuilder("[");
                StringBuilder t8 = new StringBuilder("[");
                StringBuilder t9 = new StringBuilder("[");
                StringBuilder t10 = new StringBuilder("[");
                StringBuilder t11 = new StringBuilder("[");
                StringBuilder t12 = new StringBuilder("[");

                // All eleven data builders advance once per row, so every value array has exactly
                // as many entries as the class-name array t1, and entry i of each belongs to class
                // i.
                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    // Counts and rates follow the same DBNull-to-null rule, so a class missing one
                    // figure keeps its place in every series.
                    t3.AppendFormat("{0},", System.DBNull.Value.Equals(dr["优秀人数"]) ? "null" : dr["优秀人数"]);
                    t4.AppendFormat("{0},", System.DBNull.Value.Equals(dr["良好人数"]) ? "null" : dr["良好人数"]);
                    t5.AppendFormat("{0},", System.DBNull.Value.Equals(dr["中等人数"]) ? "null" : dr["中等人数"]);
                    t6.AppendFormat("{0},", System.DBNull.Value.Equals(dr["较差人数"]) ? "null" : dr["较差人数"]);
                    t7.AppendFormat("{0},", System.DBNull.Value.Equals(dr["极差人数"]) ? "null" : dr["极差人数"]);

                    t8.AppendFormat("{0},", System.DBNull.Value.Equals(dr["优秀率"]) ? "null" : dr["优秀率"]);
                    t9.AppendFormat("{0},", System.DBNull.Value.Equals(dr["良好率"]) ? "null" : dr["良好率"]);
                    t10.AppendFormat("{0},", System.DBNull.Value.Equals(dr["中等率"]) ? "null" : dr["中等率"]);
                    t11.AppendFormat("{0},", System.DBNull.Value.Equals(dr["较差率"]) ? "null" : dr["较差率"]);
                    t12.AppendFormat("{0},", System.DBNull.Value.Equals(dr["极差率"]) ? "null" : dr["极差率"]);
                }

                // Trailing commas are trimmed only when rows exist, for the reason given in the
                // basic KPI builder. t2 is left alone because it never had a trailing comma.
                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                    t5.Remove(t5.Length - 1, 1);
                    t6.Remove(t6.Length - 1, 1);
                    t7.Remove(t7.Length - 1, 1);
                    t8.Remove(t8.Length - 1, 1);
                    t9.Remove(t9.Length - 1, 1);
                    t10.Remove(t10.Length - 1, 1);
                    t11.Remove(t11.Length - 1, 1);
                    t12.Remove(t12.Length - 1, 1);

                }

                t1.Append("]");
                t3.Append("]");
                t4.Append("]");
                t5.Append("]");
                t6.Append("]");
                t7.Append("]");
                t8.Append("]");
                t9.Append("]");
                t10.Append("]");
                t11.Append("]");
                t12.Append("]");

                // Twelve fields: class names, the legend, then the ten value arrays in legend
                // order. Example with one class X: ['X']|[legend]|[4]|[10]|...|[0.1], with the
                // five counts before the five rates.
                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6.ToString() + "|" + t7.ToString() + "|" + t8.ToString() + "|" + t9.ToString() + "|" + t10.ToString() + "|" + t11.ToString() + "|" + t12.ToString());
            }
            catch (Exception ex)
            {
                // The fallback keeps the twelve-field shape, and here even the legend is empty.
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]|[]|[]|[]|[]|[]");
            }
        }

        /// <summary>
        /// 单科分析-班级百分位PKI
        /// </summary>
        /// <param name="context"></param>
        private void ExamSubjectAnalysisChart_percentilekpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // Uses the same lookup as the other subject builders. The eight columns read below
                // are the four range bands named in t2, each given as a count and as a proportion.
                DataTable testTable = BLL.ExamBLL.Instance.GetExamSubjectAnalysisTableByEcsid(ayid, exid, carr_clids, subid, ref table);

                StringBuilder t1 = new StringBuilder("[");
                // Fixed legend of eight labels. t3–t6 receive the four count columns and t7–t10
                // the four proportion columns, in the same band order.
                StringBuilder t2 = new StringBuilder("['0-25人数', '25-50人数', '50-75人数', '75-100人数','0-25比例', '25-50比例', '50-75比例', '75-100比例']");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                StringBuilder t5 = new StringBuilder("[");
                StringBuilder t6 = new StringBuilder("[");
                StringBuilder t7 = new StringBuilder("[");
                StringBuilder t8 = new StringBuilder("[");
                StringBuilder t9 = new StringBuilder("[");
                StringBuilder t10 = new StringBuilder("[");

                // Each of the nine builders gets one entry per row, so index i in every array
                // refers to the same class name in t1.
                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    t3.AppendFormat("{0},", System.DBNull.Value.Equals(dr["0-25人数"]) ? "null" : dr["0-25人数"]);
                    t4.AppendFormat("{0},", System.DBNull.Value.Equals(dr["25-50人数"]) ? "null" : dr["25-50人数"]);
                    t5.AppendFormat("{0},", System.DBNull.Value.Equals(dr["50-75人数"]) ? "null" : dr["50-75人数"]);
                    t6.AppendFormat("{0},", System.DBNull.Value.Equals(dr["75-100人数"]) ? "null" : dr["75-100人数"]);

                    t7.AppendFormat("{0},", System.DBNull.Value.Equals(dr["0-25比例"]) ? "null" : dr["0-25比例"]);
                    t8.AppendFormat("{0},", System.DBNull.Value.Equals(dr["25-50比例"]) ? "null" : dr["25-50比例"]);
                    t9.AppendFormat("{0},", System.DBNull.Value.Equals(dr["50-75比例"]) ? "null" : dr["50-75比例"]);
                    t10.AppendFormat("{0},", System.DBNull.Value.Equals(dr["75-100比例"]) ? "null" : dr["75-100比例"]);
                }
                // Trim only when rows exist; with no rows every builder is '[' and becomes '[]'
                // below.
                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                    t5.Remove(t5.Length - 1, 1);
                    t6.Remove(t6.Length - 1, 1);
                    t7.Remove(t7.Length - 1, 1);
                    t8.Remove(t8.Length - 1, 1);
                    t9.Remove(t9.Length - 1, 1);
                    t10.Remove(t10.Length - 1, 1);

                }

                t1.Append("]");
                t3.Append("]");
                t4.Append("]");
                t5.Append("]");
                t6.Append("]");
                t7.Append("]");
                t8.Append("]");
                t9.Append("]");
                t10.Append("]");

                // The fields are the class names, the legend, then the four count arrays and the
                // four proportion arrays.
                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6.ToString() + "|" + t7.ToString() + "|" + t8.ToString() + "|" + t9.ToString() + "|" + t10.ToString() + "|");
            }
            catch (Exception ex)
            {
                // Fallback of ten empty arrays when parsing, the lookup or a column read fails.
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]|[]|[]|[]");
            }
        }

        /// <summary>
        /// 单科分析-班级众数KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamSubjectAnalysisChart_sikpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // Reads the DataSet filled through ref, in which each table is tagged with a
                // clname extended property and has rows carrying inname, num and percentage.
                BLL.ExamBLL.Instance.GetExamSubjectAnalysisTableByEcsid(ayid, exid, carr_clids, subid, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                // Tables[0] sets the list of items: each of its rows gives one inname, and every
                // table is read at that same row index. Each table must therefore have at least as
                // many rows as Tables[0], or the indexer throws and the fallback is written.
                if (table.Tables.Count > 0)
                    foreach (DataRow dr in table.Tables[0].Rows)
                    {
                        // Item labels come only from Tables[0]; labels in the other tables are not
                        // compared, so rows are matched purely by position.
                        t2.AppendFormat("'{0}',", JsString(dr["inname"]));
                        // t6 and t7 are rebuilt for each item and each becomes one inner array
                        // holding one value per table.
                        StringBuilder t6 = new StringBuilder("[");//人数
                        StringBuilder t7 = new StringBuilder("[");//百分比

                        foreach (DataTable tmptable in table.Tables)
                        {

                            // Table names are gathered only while the first item row is handled,
                            // so t1 lists each table once, in DataSet order. That is also the
                            // order of entries in every inner array.
                            if (table.Tables[0].Rows.IndexOf(dr) == 0)
                            {
                                t1.AppendFormat("'{0}',", JsString(tmptable.ExtendedProperties["clname"]));
                            }

                            // IndexOf(dr) gives the current item's position in Tables[0], and that
                            // position selects the matching row of the table being visited.
                            t6.AppendFormat("{0},", tmptable.Rows[table.Tables[0].Rows.IndexOf(dr)]["num"]);
                            t7.AppendFormat("{0},", tmptable.Rows[table.Tables[0].Rows.IndexOf(dr)]["percentage"]);

                        }
                        // This check sits inside a loop that only runs when tables exist, so the
                        // trailing comma of t6 and t7 is removed here each time.
                        if (table.Tables.Count > 0)
                        {
                            t6.Remove(t6.Length - 1, 1);
                            t7.Remove(t7.Length - 1, 1);
                        }


                        // Closed inner arrays are appended to t3 and t4, giving matrices indexed
                        // [item][table]. Example: two tables and three items give t1 with two
                        // names and t3 = [[a,b],[c,d],[e,f]].
                        t6.Append("]");
                        t7.Append("]");
                        t3.AppendFormat("{0},", t6);
                        t4.AppendFormat("{0},", t7);
                    }

                // The outer trim needs a first table with rows; otherwise all four builders still
                // hold only '['.
                if (table.Tables.Count > 0 && table.Tables[0].Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");
                t3.Append("]");
                t4.Append("]");

                // Four fields: table class names | item labels | count matrix | percentage matrix.
                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString());
            }
            catch (Exception ex)
            {
                // Fallback of four empty arrays, matching the four-field reply.
                context.Response.Write("[]|[]|[]|[]");
            }
        }

        /// <summary>
        /// 单科分析-班级最高分与低分组均分KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamSubjectAnalysisChart_btkpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // Uses the same lookup as the other subject builders; each row supplies five
                // figures for one class.
                DataTable testTable = BLL.ExamBLL.Instance.GetExamSubjectAnalysisTableByEcsid(ayid, exid, carr_clids, subid, ref table);

                StringBuilder t1 = new StringBuilder("[");
                // Fixed legend of five labels whose order matches t3 through t7. It is complete on
                // creation and is skipped when trimming.
                StringBuilder t2 = new StringBuilder("['最高分', '高分组均分', '平均分', '低分组均分', '最低分']");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                StringBuilder t5 = new StringBuilder("[");
                StringBuilder t6 = new StringBuilder("[");
                StringBuilder t7 = new StringBuilder("[");

                // Each row appends one value to each of t3–t7, with DBNull written as null, so the
                // five series stay aligned with the class names in t1.
                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    t3.AppendFormat("{0},", System.DBNull.Value.Equals(dr["最高分"]) ? "null" : dr["最高分"]);
                    t4.AppendFormat("{0},", System.DBNull.Value.Equals(dr["高分组平均分"]) ? "null" : dr["高分组平均分"]);
                    t5.AppendFormat("{0},", System.DBNull.Value.Equals(dr["平均分"]) ? "null" : dr["平均分"]);
                    t6.AppendFormat("{0},", System.DBNull.Value.Equals(dr["低分组平均分"]) ? "null" : dr["低分组平均分"]);
                    t7.AppendFormat("{0},", System.DBNull.Value.Equals(dr["最低分"]) ? "null" : dr["最低分"]);
                }

                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                    t5.Remove(t5.Length - 1, 1);
                    t6.Remove(t6.Length - 1, 1);
                    t7.Remove(t7.Length - 1, 1);

                }

                t1.Append("]");
                t3.Append("]");
                t4.Append("]");
                t5.Append("]");
                t6.Append("]");
                t7.Append("]");

                // Seven fields: the class names, the legend, then the five series in legend order.
                // Example for classes A and B: ['A','B']|[legend]|[98,95]|...|[40,null].
                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6.ToString() + "|" + t7.ToString());
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]");
            }
        }

        /// <summary>
        /// 综合科分析-班级基本KPI与竖值KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamCompositeSubjectAnalysisChart_basickpi_vkpi(HttpContext context)
        {
            try
            {
                // Mirrors the single-subject basic KPI builder. The only change is that the
                // subject is the raw subname text rather than a parsed GUID, so a missing subname
                // is not rejected here and is handed to the lookup as null.
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                string subname = context.Request.Form["subname"];
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // The composite lookup's table is read with the same class-name and kpi columns as
                // in the single-subject case, and the same DBNull and trimming rules apply.
                DataTable testTable = BLL.ExamBLL.Instance.GetExamCompositesubAnalysisTableByEcsid(ayid, exid, carr_clids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");

                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    t2.AppendFormat("{0},", System.DBNull.Value.Equals(dr[kpi]) ? "null" : dr[kpi]);
                }
                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");


                context.Response.Write(t1.ToString() + "|" + t2.ToString());
            }
            catch (Exception ex)
            {
                // Same two-field fallback as the single-subject version.
                context.Response.Write("[]|[]");
            }
        }
        /// <summary>
        /// 综合科分析-班级分数段KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamCompositeSubjectAnalysisChart_levelkpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                // Composite twin of the level builder. subname replaces subid, while the ten count
                // and rate columns and the twelve-field reply are unchanged.
                string subname = context.Request.Form["subname"];
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                DataTable testTable = BLL.ExamBLL.Instance.GetExamCompositesubAnalysisTableByEcsid(ayid, exid, carr_clids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("['优秀数', '良好数', '中等数', '较差数', '极差数','优秀率', '良好率', '中等率', '较差率', '极差率']");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                StringBuilder t5 = new StringBuilder("[");
                StringBuilder t6 = new StringBuilder("[");
                StringBuilder t7 = new StringBuilder("[");
                StringBuilder t8 = new StringBuilder("[");
                StringBuilder t9 = new StringBuilder("[");
                StringBuilder t10 = new StringBuilder("[");
                StringBuilder t11 = new StringBuilder("[");
                StringBuilder t12 = new StringBuilder("[");

                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    t3.AppendFormat("{0},", System.DBNull.Value.Equals(dr["优秀人数"]) ? "null" : dr["优秀人数"]);
                    t4.AppendFormat("{0},", System.DBNull.Value.Equals(dr["良好人数"]) ? "null" : dr["良好人数"]);
                    t5.AppendFormat("{0},", System.DBNull.Value.Equals(dr["中等人数"]) ? "null" : dr["中等人数"]);
                    t6.AppendFormat("{0},", System.DBNull.Value.Equals(dr["较差人数"]) ? "null" : dr["较差人数"]);
                    t7.AppendFormat("{0},", System.DBNull.Value.Equals(dr["极差人数"]) ? "null" : dr["极差人数"]);

                    t8.AppendFormat("{0},", System.DBNull.Value.Equals(dr["优秀率"]) ? "null" : dr["优秀率"]);
                    t9.AppendFormat("{0},", System.DBNull.Value.Equals(dr["良好率"]) ? "null" : dr["良好率"]);
                    t10.AppendFormat("{0},", System.DBNull.Value.Equals(dr["中等率"]) ? "null" : dr["中等率"]);
                    t11.AppendFormat("{0},", System.DBNull.Value.Equals(dr["较差率"]) ? "null" : dr["较差率"]);
                    t12.AppendFormat("{0},", System.DBNull.Value.Equals(dr["极差率"]) ? "null" : dr["极差率"]);
                }

                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                    t5.Remove(t5.Length - 1, 1);
                    t6.Remove(t6.Length - 1, 1);
                    t7.Remove(t7.Length - 1, 1);
                    t8.Remove(t8.Length - 1, 1);
                    t9.Remove(t9.Length - 1, 1);
                    t10.Remove(t10.Length - 1, 1);
                    t11.Remove(t11.Length - 1, 1);
                    t12.Remove(t12.Length - 1, 1);

                }

                t1.Append("]");
                t3.Append("]");
                t4.Append("]");
                t5.Append("]");
                t6.Append("]");
                t7.Append("]");
                t8.Append("]");
                t9.Append("]");
                t10.Append("]");
                t11.Append("]");
                t12.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6.ToString() + "|" + t7.ToString() + "|" + t8.ToString() + "|" + t9.ToString() + "|" + t10.ToString() + "|" + t11.ToString() + "|" + t12.ToString());
            }
            catch (Exception ex)
            {
                // Twelve empty fields, as in the single-subject level builder.
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]|[]|[]|[]|[]|[]");
            }
        }
        /// <summary>
        /// 综合科分析-班级百分位PKI
        /// </summary>
        /// <param name="context"></param>
        private void ExamCompositeSubjectAnalysisChart_percentilekpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                // Composite twin of the percentile builder; the eight band columns and the reply
                // layout are the same as for a single subject.
                string subname = context.Request.Form["subname"];
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                DataTable testTable = BLL.ExamBLL.Instance.GetExamCompositesubAnalysisTableByEcsid(ayid, exid, carr_clids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("['0-25人数', '25-50人数', '50-75人数', '75-100人数','0-25比例', '25-50比例', '50-75比例', '75-100比例']");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                StringBuilder t5 = new StringBuilder("[");
                StringBuilder t6 = new StringBuilder("[");
                StringBuilder t7 = new StringBuilder("[");
                StringBuilder t8 = new StringBuilder("[");
                StringBuilder t9 = new StringBuilder("[");
                StringBuilder t10 = new StringBuilder("[");

                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    t3.AppendFormat("{0},", System.DBNull.Value.Equals(dr["0-25人数"]) ? "null" : dr["0-25人数"]);
                    t4.AppendFormat("{0},", System.DBNull.Value.Equals(dr["25-50人数"]) ? "null" : dr["25-50人数"]);
                    t5.AppendFormat("{0},", System.DBNull.Value.Equals(dr["50-75人数"]) ? "null" : dr["50-75人数"]);
                    t6.AppendFormat("{0},", System.DBNull.Value.Equals(dr["75-100人数"]) ? "null" : dr["75-100人数"]);

                    t7.AppendFormat("{0},", System.DBNull.Value.Equals(dr["0-25比例"]) ? "null" : dr["0-25比例"]);
                    t8.AppendFormat("{0},", System.DBNull.Value.Equals(dr["25-50比例"]) ? "null" : dr["25-50比例"]);
                    t9.AppendFormat("{0},", System.DBNull.Value.Equals(dr["50-75比例"]) ? "null" : dr["50-75比例"]);
                    t10.AppendFormat("{0},", System.DBNull.Value.Equals(dr["75-100比例"]) ? "null" : dr["75-100比例"]);
                }
                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                    t5.Remove(t5.Length - 1, 1);
                    t6.Remove(t6.Length - 1, 1);
                    t7.Remove(t7.Length - 1, 1);
                    t8.Remove(t8.Length - 1, 1);
                    t9.Remove(t9.Length - 1, 1);
                    t10.Remove(t10.Length - 1, 1);

                }

                t1.Append("]");
                t3.Append("]");
                t4.Append("]");
                t5.Append("]");
                t6.Append("]");
                t7.Append("]");
                t8.Append("]");
                t9.Append("]");
                t10.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6.ToString() + "|" + t7.ToString() + "|" + t8.ToString() + "|" + t9.ToString() + "|" + t10.ToString() + "|");
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]|[]|[]|[]");
            }
        }
        /// <summary>
        /// 综合科分析-班级众数KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamCompositeSubjectAnalysisChart_sikpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                string subname = context.Request.Form["subname"];
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                // Composite twin of the sikpi builder. The pivot below reads the ref-filled
                // DataSet, which must have the same shape: a clname on each table and inname, num
                // and percentage rows aligned by index.
                BLL.ExamBLL.Instance.GetExamCompositesubAnalysisTableByEcsid(ayid, exid, carr_clids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                // As in the single-subject version, a DataSet without tables skips the pivot and
                // the reply is four empty arrays.
                if (table.Tables.Count > 0)
                    foreach (DataRow dr in table.Tables[0].Rows)
                    {
                        t2.AppendFormat("'{0}',", JsString(dr["inname"]));
                        StringBuilder t6 = new StringBuilder("[");//人数
                        StringBuilder t7 = new StringBuilder("[");//百分比

                        foreach (DataTable tmptable in table.Tables)
                        {

                            if (table.Tables[0].Rows.IndexOf(dr) == 0)
                            {
                                t1.AppendFormat("'{0}',", JsString(tmptable.ExtendedProperties["clname"]));
                            }

                            t6.AppendFormat("{0},", tmptable.Rows[table.Tables[0].Rows.IndexOf(dr)]["num"]);
                            t7.AppendFormat("{0},", tmptable.Rows[table.Tables[0].Rows.IndexOf(dr)]["percentage"]);

                        }
                        if (table.Tables.Count > 0)
                        {
                            t6.Remove(t6.Length - 1, 1);
                            t7.Remove(t7.Length - 1, 1);
                        }


                        t6.Append("]");
                        t7.Append("]");
                        t3.AppendFormat("{0},", t6);
                        t4.AppendFormat("{0},", t7);
                    }

                if (table.Tables.Count > 0 && table.Tables[0].Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");
                t3.Append("]");
                t4.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString());
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]|[]");
            }
        }
        /// <summary>
        /// 综合科分析-班级最高分与低分组均分KPI
        /// </summary>
        /// <param name="context"></param>
        private void ExamCompositeSubjectAnalysisChart_btkpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                // Composite twin of the btkpi builder; the five figures and the seven-field reply
                // match the single-subject version.
                string subname = context.Request.Form["subname"];
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                DataTable testTable = BLL.ExamBLL.Instance.GetExamCompositesubAnalysisTableByEcsid(ayid, exid, carr_clids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("['最高分', '高分组均分', '平均分', '低分组均分', '最低分']");
                StringBuilder t3 = new StringBuilder("[");
                StringBuilder t4 = new StringBuilder("[");

                StringBuilder t5 = new StringBuilder("[");
                StringBuilder t6 = new StringBuilder("[");
                StringBuilder t7 = new StringBuilder("[");

                foreach (DataRow dr in testTable.Rows)
                {
                    t1.AppendFormat("'{0}',", JsString(System.DBNull.Value.Equals(dr["班级名称"]) ? "" : dr["班级名称"]));
                    t3.AppendFormat("{0},", System.DBNull.Value.Equals(dr["最高分"]) ? "null" : dr["最高分"]);
                    t4.AppendFormat("{0},", System.DBNull.Value.Equals(dr["高分组平均分"]) ? "null" : dr["高分组平均分"]);
                    t5.AppendFormat("{0},", System.DBNull.Value.Equals(dr["平均分"]) ? "null" : dr["平均分"]);
                    t6.AppendFormat("{0},", System.DBNull.Value.Equals(dr["低分组平均分"]) ? "null" : dr["低分组平均分"]);
                    t7.AppendFormat("{0},", System.DBNull.Value.Equals(dr["最低分"]) ? "null" : dr["最低分"]);
                }

                if (testTable.Rows.Count > 0)
                {
                    t1.Remove(t1.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                    t4.Remove(t4.Length - 1, 1);
                    t5.Remove(t5.Length - 1, 1);
                    t6.Remove(t6.Length - 1, 1);
                    t7.Remove(t7.Length - 1, 1);

                }

                t1.Append("]");
                t3.Append("]");
                t4.Append("]");
                t5.Append("]");
                t6.Append("]");
                t7.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6.ToString() + "|" + t7.ToString());
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]");
            }
        }

        /// <summary>
        /// 跟踪分析-学生跟踪基本KPI
        /// </summary>
        /// <param name="context"></param>
        private void StudentTrackingAnalysisChart_kpi(HttpContext context)
        {
            try
            {
                // kpi names the column read from every table. stids and exids are comma lists of
                // GUIDs and subid is a single GUID; all are parsed before any lookup, so one
                // malformed id ends the request in the fallback.
                string kpi = context.Request.Form["kpi"];
                string stids = context.Request.Form["stids"];
                string[] arr_stids = stids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string exids = context.Request.Form["exids"];
                string[] arr_exids = exids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                Guid[] carr_exids = new Guid[arr_exids.Length];
                for (int i = 0; i < arr_exids.Length; i++)
                    carr_exids[i] = Guid.Parse(arr_exids[i]);


                Guid[] carr_stids = new Guid[arr_stids.Length];
                for (int i = 0; i < arr_stids.Length; i++)
                    carr_stids[i] = Guid.Parse(arr_stids[i]);

                DataSet table = new DataSet();
                // The DataSet filled by ref supplies the chart's columns: each table carries a
                // date extended property and has rows found by their stid column.
                BLL.ExamBLL.Instance.GetStudentTrackingAnalysisTable(carr_exids, carr_stids, subid, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");
                StringBuilder t3 = new StringBuilder("[");
                // The loop follows the student order of the request, not of the data, so t2 names
                // and t3 rows line up with stids as sent, duplicates included.
                for (int i = 0; i < arr_stids.Length; i++)
                {
                    StuInfo stu = new StuInfo();
                    // A fresh StuInfo is filled for each student by a separate lookup. Only its
                    // Stname is used, escaped for the single-quoted literal.
                    BLL.StuBLL.Instance.GetStudentById(carr_stids[i], ref stu);
                    t2.AppendFormat("'{0}',", JsString(stu.Stname));

                    StringBuilder innertmp = new StringBuilder("[");
                    foreach (DataTable dt in table.Tables)
                    {
                        // Dates are appended only for the first student, so t1 holds one label per
                        // table, in DataSet order.
                        if (i == 0)
                        {
                            t1.AppendFormat("'{0}',", JsString(dt.ExtendedProperties["date"]));
                        }
                        // Select filters on the stid column and [0] takes the first match. A table
                        // with no row for this student throws IndexOutOfRangeException, which
                        // drops the whole reply to the fallback. The filter embeds text that has
                        // already passed Guid.Parse.
                        innertmp.AppendFormat("{0},", System.DBNull.Value.Equals(dt.Select("stid='" + arr_stids[i] + "'")[0][kpi]) ? "null" : dt.Select("stid='" + arr_stids[i] + "'")[0][kpi]);
                    }
                    // With no tables innertmp is only '[' and trimming would delete it, so the
                    // guard lets that student get [].
                    if (table.Tables.Count > 0)
                        innertmp.Remove(innertmp.Length - 1, 1);
                    innertmp.Append("]");
                    t3.AppendFormat("{0},", innertmp);
                }
                // t1 is filled only if a student exists and trimmed only if a table exists, hence
                // the nested check. Example: two students and three tables give t1 with three
                // dates, t2 with two names and t3 = [[x,y,z],[u,v,w]].
                if (arr_stids.Length > 0)
                {
                    if (table.Tables.Count > 0) t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");
                t3.Append("]");

                // Three fields: column dates | student names | one value array per student.
                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString());
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]");
            }
        }

        /// <summary>
        /// 跟踪分析-学生综合科跟踪基本KPI
        /// </summary>
        /// <param name="context"></param>
        private void StudentCompositeTrackingAnalysisChart_kpi(HttpContext context)
        {
            try
            {
                string kpi = context.Request.Form["kpi"];
                string stids = context.Request.Form["stids"];
                string[] arr_stids = stids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string exids = context.Request.Form["exids"];
                string[] arr_exids = exids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Works like the student tracker above, but the subject is the raw subname text
                // and the DataSet comes from the composite tracking lookup. Rows must still carry
                // a stid column and the requested kpi column.
                string subname = context.Request.Form["subname"];
                Guid[] carr_exids = new Guid[arr_exids.Length];
                for (int i = 0; i < arr_exids.Length; i++)
                    carr_exids[i] = Guid.Parse(arr_exids[i]);


                Guid[] carr_stids = new Guid[arr_stids.Length];
                for (int i = 0; i < arr_stids.Length; i++)
                    carr_stids[i] = Guid.Parse(arr_stids[i]);

                DataSet table = new DataSet();
                BLL.ExamBLL.Instance.GetStudentCompositeTrackingAnalysisTable(carr_exids, carr_stids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");
                StringBuilder t3 = new StringBuilder("[");
                for (int i = 0; i < arr_stids.Length; i++)
                {
                    StuInfo stu = new StuInfo();
                    BLL.StuBLL.Instance.GetStudentById(carr_stids[i], ref stu);
                    t2.AppendFormat("'{0}',", JsString(stu.Stname));

                    StringBuilder innertmp = new StringBuilder("[");
                    foreach (DataTable dt in table.Tables)
                    {
                        if (i == 0)
                        {
                            t1.AppendFormat("'{0}',", JsString(dt.ExtendedProperties["date"]));
                        }
                        // Uses the same strict lookup as above: a table lacking this student's row
                        // throws, and the reply becomes the three-field fallback.
                        innertmp.AppendFormat("{0},", System.DBNull.Value.Equals(dt.Select("stid='" + arr_stids[i] + "'")[0][kpi]) ? "null" : dt.Select("stid='" + arr_stids[i] + "'")[0][kpi]);
                    }
                    if (table.Tables.Count > 0)
                        innertmp.Remove(innertmp.Length - 1, 1);
                    innertmp.Append("]");
                    t3.AppendFormat("{0},", innertmp);
                }
                if (arr_stids.Length > 0)
                {
                    if (table.Tables.Count > 0) t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");
                t3.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString());
            }
            catch (Exception ex)
            {

                context.Response.Write("[]|[]|[]");
            }
        }

        /// <summary>
        /// 跟踪分析-班级跟踪基本KPI
        /// </summary>
        /// <param name="context"></param>
        private void ClassTrackingAnalysisChart_kpi(HttpContext context)
        {
            try
            {
                // ayid, exids and clids are all parsed up front; ayid is only passed on to the
                // lookup.
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string exids = context.Request.Form["exids"];
                string[] arr_exids = exids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string kpi = context.Request.Form["kpi"];

                Guid[] carr_exids = new Guid[arr_exids.Length];
                for (int i = 0; i < arr_exids.Length; i++)
                    carr_exids[i] = Guid.Parse(arr_exids[i]);

                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                BLL.ExamBLL.Instance.GetClassTrackingAnalysisTable(ayid, carr_exids, carr_clids, subid, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");
                StringBuilder t3 = new StringBuilder("[");
                for (int i = 0; i < arr_clids.Length; i++)
                {
                    // Series names come from a class-name lookup for each id, in the order the ids
                    // were posted.
                    t2.AppendFormat("'{0}',", JsString(BLL.ClBLL.Instance.GetClassNameById(carr_clids[i])));

                    StringBuilder innertmp = new StringBuilder("[");
                    foreach (DataTable dt in table.Tables)
                    {
                        if (i == 0)
                        {
                            t1.AppendFormat("'{0}',", JsString(dt.ExtendedProperties["date"]));
                        }
                        // Rows are matched on the clid column using the posted id text, which has
                        // already parsed as a GUID.
                        DataRow[] clrows = dt.Select("clid='" + arr_clids[i] + "'");
                        // Unlike the student trackers, a class missing from a table becomes null
                        // instead of throwing. Length is checked first, and the || short-circuits,
                        // so clrows[0] is never read on an empty result. Example: a class present
                        // in two of three tables gives [80,null,77].
                        innertmp.AppendFormat("{0},", clrows.Length == 0 || System.DBNull.Value.Equals(clrows[0][kpi]) ? "null" : clrows[0][kpi]);
                    }
                    if (table.Tables.Count > 0)
                        innertmp.Remove(innertmp.Length - 1, 1);
                    innertmp.Append("]");
                    t3.AppendFormat("{0},", innertmp);
                }
                // Uses the same nested trim as the student tracker: t1 depends on tables existing,
                // while t2 and t3 depend on classes existing.
                if (arr_clids.Length > 0)
                {
                    if (table.Tables.Count > 0) t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");
                t3.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString());
            }
            catch (Exception ex)
            {

                context.Response.Write("[]|[]|[]");
            }
        }
        /// <summary>
        /// 跟踪分析-班级跟踪基本KPI综合
        /// </summary>
        /// <param name="context"></param>
        private void ClassCompositeTrackingAnalysisChart_kpi(HttpContext context)
        {
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                string clids = context.Request.Form["clids"];
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string exids = context.Request.Form["exids"];
                string[] arr_exids = exids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Composite twin of the class tracker. subname replaces subid, and a missing class
                // is still written as null.
                string subname = context.Request.Form["subname"];
                string kpi = context.Request.Form["kpi"];

                Guid[] carr_exids = new Guid[arr_exids.Length];
                for (int i = 0; i < arr_exids.Length; i++)
                    carr_exids[i] = Guid.Parse(arr_exids[i]);

                Guid[] carr_clids = new Guid[arr_clids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                    carr_clids[i] = Guid.Parse(arr_clids[i]);

                DataSet table = new DataSet();
                BLL.ExamBLL.Instance.GetClassCompositeTrackingAnalysisTable(ayid, carr_exids, carr_clids, subname, ref table);

                StringBuilder t1 = new StringBuilder("[");
                StringBuilder t2 = new StringBuilder("[");
                StringBuilder t3 = new StringBuilder("[");
                for (int i = 0; i < arr_clids.Length; i++)
                {
                    t2.AppendFormat("'{0}',", JsString(BLL.ClBLL.Instance.GetClassNameById(carr_clids[i])));

                    StringBuilder innertmp = new StringBuilder("[");
                    foreach (DataTable dt in table.Tables)
                    {
                        if (i == 0)
                        {
                            t1.AppendFormat("'{0}',", JsString(dt.ExtendedProperties["date"]));
                        }
                        DataRow[] clrows = dt.Select("clid='" + arr_clids[i] + "'");
                        innertmp.AppendFormat("{0},", clrows.Length == 0 || System.DBNull.Value.Equals(clrows[0][kpi]) ? "null" : clrows[0][kpi]);
                    }
                    if (table.Tables.Count > 0)
                        innertmp.Remove(innertmp.Length - 1, 1);
                    innertmp.Append("]");
                    t3.AppendFormat("{0},", innertmp);
                }
                if (arr_clids.Length > 0)
                {
                    if (table.Tables.Count > 0) t1.Remove(t1.Length - 1, 1);
                    t2.Remove(t2.Length - 1, 1);
                    t3.Remove(t3.Length - 1, 1);
                }


                t1.Append("]");
                t2.Append("]");
                t3.Append("]");

                context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString());
            }
            catch (Exception ex)
            {

                context.Response.Write("[]|[]|[]");
            }
        }


        /// <summary>
        /// 单科可视化分析页面-班级多科均分折线图、年级排名折线图
        /// </summary>
        /// <param name="context"></param>
        private void GetExamSomeClassesAllSubjectsScore(HttpContext context)
        {
            try
            {
                string clids = context.Request.Form["clids"];
                // A fixed GUID is appended to stand for the whole grade, labelled 全年级 below, so it
                // is the last entry. If clids is absent, null plus this string still yields a
                // one-id list, and the reply then holds only the grade series.
                clids += ",00000000-0000-0000-0000-000000000000";//加全年级
                string[] arr_clids = clids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                // The DataSet's table order, not the subids order, sets the column order of every
                // series, because columns are read table by table.
                string subids = context.Request.Form["subids"];
                string[] arr_subids = subids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                Guid exid = Guid.Parse(context.Request.Form["exid"]);


                Guid[] carr_clids = new Guid[arr_clids.Length];
                Guid[] carr_subids = new Guid[arr_subids.Length];
                for (int i = 0; i < arr_clids.Length; i++)
                {
                    carr_clids[i] = Guid.Parse(arr_clids[i]);
                }
                for (int i = 0; i < arr_subids.Length; i++)
                {
                    carr_subids[i] = Guid.Parse(arr_subids[i]);
                }

                DataSet table = new DataSet();
                // The lookup reports success through its bool. On false the five-field empty reply
                // is written and the DataSet is not read.
                if (BLL.ExamBLL.Instance.GetExamSomeClassesAllSubjectsScore(exid, carr_clids, carr_subids, ref table))
                {
                    StringBuilder t1 = new StringBuilder("[");
                    StringBuilder t2 = new StringBuilder("[");
                    StringBuilder t3 = new StringBuilder("[");
                    StringBuilder t4 = new StringBuilder("[");
                    StringBuilder t5 = new StringBuilder("[");
                    // tmp counts the ids handled so far; subject names are collected from the
                    // tables only while it equals 1, giving one name per table.
                    int tmp = 0;
                    foreach (string clid in arr_clids)
                    {
                        tmp++;
                        // t4 gets an inner array for every id, the grade included, while t5 opens
                        // one only for real classes.
                        t4.Append("[");
                        if (clid != "00000000-0000-0000-0000-000000000000")
                        {
                            t5.Append("[");
                        }
                        if (clid == "00000000-0000-0000-0000-000000000000")
                        {
                            // The grade series carries a fixed label and has no entry in t3, the
                            // name list for the rank chart.
                            t2.AppendFormat("'{0}',", "全年级");
                        }
                        else
                        {
                            // Real classes are named twice, in t2 for the average chart and in t3
                            // for the rank chart, and the name is looked up separately each time.
                            t2.AppendFormat("'{0}',", JsString(BLL.ClBLL.Instance.GetClassNameById(Guid.Parse(clid))));
                            t3.AppendFormat("'{0}',", JsString(BLL.ClBLL.Instance.GetClassNameById(Guid.Parse(clid))));
                        }
                        foreach (DataTable dt in table.Tables)
                        {
                            if (1 == tmp)
                            {
                                t1.AppendFormat("'{0}',", JsString(dt.ExtendedProperties["subname"]));
                            }
                            // Rows are matched on the clid column; a table with no row for this id
                            // yields null rather than an error.
                            DataRow[] drs = dt.Select(" clid= '" + clid + "' ");

                            // avgscore feeds t4 for every id; null is written when no row matches
                            // or the cell is DBNull.
                            t4.AppendFormat("{0},", drs != null && drs.Length > 0 ? (System.DBNull.Value.Equals(drs[0]["avgscore"]) ? "null" : drs[0]["avgscore"]) : "null");
                            if (clid != "00000000-0000-0000-0000-000000000000")
                            {
                                // graderank is read only for real classes, so t5 has one inner
                                // array fewer than t4.
                                t5.AppendFormat("{0},", drs != null && drs.Length > 0 ? (System.DBNull.Value.Equals(drs[0]["graderank"]) ? "null" : drs[0]["graderank"]) : "null");
                            }
                        }
                        // With no tables the inner arrays have no trailing comma, so the trim is
                        // guarded; each id then contributes [].
                        if (table.Tables.Count > 0)
                        {
                            t4.Remove(t4.Length - 1, 1);
                            if (clid != "00000000-0000-0000-0000-000000000000")
                            {
                                t5.Remove(t5.Length - 1, 1);
                            }
                        }
                        // Each inner array is closed and followed by a comma that separates it
                        // from the next id's array.
                        t4.Append("],");
                        if (clid != "00000000-0000-0000-0000-000000000000")
                        {
                            t5.Append("],");
                        }
                    }
                    // The appended grade id makes this list non-empty, so the outer trims run on
                    // every successful lookup.
                    if (arr_clids.Length > 0)
                    {
                        t4.Remove(t4.Length - 1, 1);
                        t5.Remove(t5.Length - 1, 1);
                        t1.Remove(t1.Length - 1, 1);
                        t2.Remove(t2.Length - 1, 1);
                        t3.Remove(t3.Length - 1, 1);
                    }

                    t4.Append("]");
                    t5.Append("]");
                    t1.Append("]");
                    t2.Append("]");
                    t3.Append("]");

                    // Five fields: subject names | t2 series names | t3 class names | average
                    // matrix | rank matrix. Example for classes A and B and two tables:
                    // ['s1','s2']|['A','B','全年级']|['A','B']|[[a1,a2],[b1,b2],[g1,g2]]|[[r1,r2],[q1,q2]].
                    context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString());
                }
                else
                {
                    context.Response.Write("[]|[]|[]|[]|[]");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]|[]|[]");
            }
        }


        /// <summary>
        /// 单科可视化分析页面-学生多科成绩折线图、年级排名折线图
        /// </summary>
        /// <param name="context"></param>
        private void GetExamSomeStudentsAllSubjectsScore(HttpContext context)
        {
            try
            {
                string stids = context.Request.Form["stids"];
                string[] arr_stids = stids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                string subids = context.Request.Form["subids"];
                string[] arr_subids = subids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                // exid and clid must both be GUIDs; clid is passed to the lookup together with the
                // student and subject lists.
                Guid clid = Guid.Parse(context.Request.Form["clid"]);

                Guid[] carr_stids = new Guid[arr_stids.Length];
                Guid[] carr_subids = new Guid[arr_subids.Length];
                for (int i = 0; i < arr_stids.Length; i++)
                {
                    carr_stids[i] = Guid.Parse(arr_stids[i]);
                }
                for (int i = 0; i < arr_subids.Length; i++)
                {
                    carr_subids[i] = Guid.Parse(arr_subids[i]);
                }

                DataSet table = new DataSet();
                DataSet studentinfo = new DataSet();
                DataSet subjectinfo = new DataSet();
                // Three DataSets are filled by ref. table holds the per-subject rows read by stid,
                // while studentinfo and subjectinfo each supply an avgscore per table for the two
                // labelled series.
                if (BLL.ExamBLL.Instance.GetExamSomeStudentsAllSubjectsScore(exid, clid, carr_stids, carr_subids, ref studentinfo, ref subjectinfo, ref table))
                {
                    StringBuilder t1 = new StringBuilder("[");
                    StringBuilder t2 = new StringBuilder("[");
                    StringBuilder t3 = new StringBuilder("[");
                    StringBuilder t4 = new StringBuilder("[");
                    StringBuilder t5 = new StringBuilder("[");
                    string t6 = string.Empty;
                    string t7 = string.Empty;
                    StringBuilder t8 = new StringBuilder("[");
                    StringBuilder t9 = new StringBuilder("[");
                    // tmp limits subject-name collection to the first student, so t1 has one name
                    // per table.
                    int tmp = 0;
                    foreach (string stid in arr_stids)
                    {
                        tmp++;
                        StuInfo stu = new StuInfo();
                        // Each student is fetched separately, and its Stcode and Stname form the
                        // series label.
                        BLL.StuBLL.Instance.GetStudentById(Guid.Parse(stid), ref stu);

                        // The label has the form (code)name and goes into both t2 and t3, which
                        // name the series of the two charts.
                        t2.AppendFormat("'({0}){1}',", JsString(stu.Stcode), JsString(stu.Stname));
                        t3.AppendFormat("'({0}){1}',", JsString(stu.Stcode), JsString(stu.Stname));

                        t4.Append("[");
                        t5.Append("[");
                        foreach (DataTable dt in table.Tables)
                        {
                            if (1 == tmp)
                            {
                                t1.AppendFormat("'{0}',", JsString(dt.ExtendedProperties["subname"]));
                            }
                            // Rows are matched on the stid column; a student missing from a
                            // subject table gets null instead of an error.
                            DataRow[] drs = dt.Select(" stid= '" + stid + "' ");

                            // score goes to t4 and classTscore to t5, so both matrices are indexed
                            // [student][table].
                            t4.AppendFormat("{0},", drs != null && drs.Length > 0 ? (System.DBNull.Value.Equals(drs[0]["score"]) ? "null" : drs[0]["score"]) : "null");
                            t5.AppendFormat("{0},", drs != null && drs.Length > 0 ? (System.DBNull.Value.Equals(drs[0]["classTscore"]) ? "null" : drs[0]["classTscore"]) : "null");
                        }
                        // Guarded for the same reason as in the class version: with no tables the
                        // inner arrays hold no trailing comma.
                        if (table.Tables.Count > 0)
                        {
                            t4.Remove(t4.Length - 1, 1);
                            t5.Remove(t5.Length - 1, 1);
                        }
                        t4.Append("],");
                        t5.Append("],");
                    }
                    if (arr_stids.Length > 0)
                    {
                        t4.Remove(t4.Length - 1, 1);
                        t5.Remove(t5.Length - 1, 1);

                        t1.Remove(t1.Length - 1, 1);
                        t2.Remove(t2.Length - 1, 1);
                        t3.Remove(t3.Length - 1, 1);
                    }


                    t4.Append("]");
                    t5.Append("]");
                    t1.Append("]");
                    t2.Append("]");
                    t3.Append("]");

                    ////添加班级均值
                    t6 = "班均分";
                    // Adds one entry per studentinfo table: the avgscore of its first row, or null
                    // when the table is empty or the cell is DBNull.
                    foreach (DataTable dt in studentinfo.Tables)
                    {
                        if (dt.Rows.Count > 0)
                        {
                            t8.AppendFormat("{0},", System.DBNull.Value.Equals(dt.Rows[0]["avgscore"]) ? "null" : dt.Rows[0]["avgscore"]);
                        }
                        else
                        {
                            t8.AppendFormat("{0},", "null");
                        }
                    }
                    if (studentinfo.Tables.Count > 0)
                    {
                        t8.Remove(t8.Length - 1, 1);
                    }
                    t8.Append("]");

                    ////添加年级均值
                    t7 = "年级均分";
                    // Built the same way from subjectinfo, with one entry per table.
                    foreach (DataTable dt in subjectinfo.Tables)
                    {
                        if (dt.Rows.Count > 0)
                        {
                            t9.AppendFormat("{0},", System.DBNull.Value.Equals(dt.Rows[0]["avgscore"]) ? "null" : dt.Rows[0]["avgscore"]);
                        }
                        else
                        {
                            t9.AppendFormat("{0},", "null");
                        }
                    }
                    if (subjectinfo.Tables.Count > 0)
                    {
                        t9.Remove(t9.Length - 1, 1);
                    }
                    t9.Append("]");
                    // Nine fields: subject names | t2 labels | t3 labels | score matrix |
                    // classTscore matrix | the 班均分 label | its values | the 年级均分 label | its
                    // values. The two label fields are bare text, not array literals.
                    context.Response.Write(t1.ToString() + "|" + t2.ToString() + "|" + t3.ToString() + "|" + t4.ToString() + "|" + t5.ToString() + "|" + t6 + "|" + t8.ToString() + "|" + t7 + "|" + t9.ToString());
                }
                else
                {
                    // Fallback of nine empty arrays, with the label fields empty too.
                    context.Response.Write("[]|[]|[]|[]|[]|[]|[]|[]|[]");
                }
            }
            catch (Exception ex)
            {
                context.Response.Write("[]|[]|[]|[]|[]|[]|[]|[]|[]");
            }
        }

        /// <summary>
        /// 跟踪分析-参加所选考试的学生：[['stid','stcode','stname'],...]
        /// </summary>
        /// <param name="context"></param>
        private void GetExamstudentByEcids(HttpContext context)
        {
            try
            {
                // A missing exids field makes Split throw, so the reply is the single empty array.
                string[] arr_exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] carr_exids = new Guid[arr_exids.Length];
                for (int i = 0; i < arr_exids.Length; i++)
                    carr_exids[i] = Guid.Parse(arr_exids[i]);

                IList<StuInfo> list = new List<StuInfo>();
                StringBuilder t1 = new StringBuilder("[");
                // clid is passed on as the raw form string, unparsed. list is filled by ref and
                // read only when the call returns true; otherwise the reply is [].
                if (BLL.ExamBLL.Instance.GetExamstudentByEcids(ref list, carr_exids, context.Request.Form["clid"]))
                {
                    foreach (StuInfo stu in list)
                    {
                        // Each student becomes a three-string array of id, code and name, with
                        // code and name escaped. Example: [['id1','c1','n1'],['id2','c2','n2']].
                        t1.AppendFormat("['{0}','{1}','{2}'],", stu.Stid, JsString(stu.Stcode), JsString(stu.Stname));
                    }
                    // Trim only when something was appended; an empty list leaves '[' to be closed
                    // as [].
                    if (list.Count > 0)
                        t1.Remove(t1.Length - 1, 1);
                }
                t1.Append("]");
                context.Response.Write(t1.ToString());
            }
            catch (Exception ex)
            {
                context.Response.Write("[]");
            }
        }

        /// <summary>
        /// Converts any value to text, with null and DBNull becoming empty through
        /// Convert.ToString. It then escapes quotes, backslashes and control characters for use
        /// inside a JavaScript string literal. No surrounding quotes are added, so callers wrap the
        /// result in single quotes themselves.
        /// </summary>
        private static string JsString(object value)
        {
            return HttpUtility.JavaScriptStringEncode(Convert.ToString(value));
        }

        /// <summary>
        /// false makes ASP.NET create a new handler for each request; the class holds no fields, so
        /// nothing would carry over anyway.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
