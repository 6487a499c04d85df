/*
 * Serves one HTTP endpoint that picks its work from the posted action field. It either builds
 * Excel .xls workbooks with NPOI and streams them back, or reads an uploaded .xls and hands its
 * rows to the business-layer singletons for batch import. Template and list exports create a fresh
 * workbook in the shared hssfworkbook field through InitializeWorkbook, lay out title, column-name
 * and validation rows with the Create... helpers, and write the bytes through WriteToStream.
 * Report exports instead reshape DataTables fetched from ExamBLL and pass them to NPOIHelper.
 * Import methods read cells by fixed position and skip the header rows the matching templates
 * write. Most paths end by storing a status pair under cacheid plus "-state" in HttpRuntime.Cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using ExameAnalysis.WebUtility;
using BLL;
using Entity;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ExameAnalysis.Pages.HttpHandler.Excel
{
    /// <summary>
    /// Implements IHttpHandler with read-only session access, so the handler can read session
    /// values without taking the session's exclusive lock. The only instance field is the workbook.
    /// Every template export, every import and the two stream helpers use that field. Because
    /// IsReusable returns false, each request gets its own handler and therefore its own workbook.
    /// </summary>
    public class DealExcel : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// Set either by InitializeWorkbook (an empty workbook for export) or by an import method
        /// (the parsed upload). The header helpers call CreateCellStyle and CreateFont on it, and
        /// WriteToStream serialises it. In an export path InitializeWorkbook has to run before
        /// either of those, or they act on null or on a workbook loaded earlier in the same
        /// request.
        /// </summary>
        private HSSFWorkbook hssfworkbook;
        
        /// <summary>
        /// Dispatches on the posted action field by exact, case-sensitive comparison. Calling
        /// Equals on the literal means a missing field (null) does not throw; it simply matches
        /// nothing. An action that matches no branch leaves the response empty and writes no cache
        /// state, so anything watching that cacheid sees no change. Exactly one branch runs per
        /// request.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            string action = context.Request.Form["action"];
            if ("ExportTeacherTemplate".Equals(action))
            {
                // Template and list exports in these first branches build their sheets inside this
                // class and write the bytes themselves through WriteToStream.
                ExportTeacherTemplate(context);
            }
            else if ("ImportTeacher".Equals(action))
            {
                // Import actions consume Request.Files and produce no file; their result is
                // visible only through the cache state.
                ImportTeacher(context);
            }
            else if ("ExportTeacher".Equals(action))
            {
                ExportTeacher(context);
            }
            else if ("ExportStudentTemplate".Equals(action))
            {
                ExportStudentTemplate(context);
            }
            else if ("ImportStudent".Equals(action))
            {
                ImportStudent(context);
            }
            else if ("ExportStudent".Equals(action))
            {
                ExportStudent(context);
            }
            else if ("ExportScoreTemplate".Equals(action))
            {
                ExportScoreTemplate(context);
            }
            else if ("ImportScore".Equals(action))
            {
                ImportScore(context);
            }
            else if ("ExportClassScoreReport".Equals(action))
            {
                // From here on, most report exports shape a DataTable or DataSet and leave writing
                // the file to one of the NPOIHelper.ExportByWeb methods.
                ExportClassScoreReport(context);
            }
            else if ("ExportGradeScoreReport".Equals(action))
            {
                ExportGradeScoreReport(context);
            }
            else if ("ExportClassCompositeScoreReport".Equals(action))
            {
                ExportClassCompositeScoreReport(context);
            }
            else if ("ExportGradeCompositeScoreReport".Equals(action))
            {
                ExportGradeCompositeScoreReport(context);
            }
            else if ("ExportComplexScoreReport".Equals(action))
            {
                // The complex report merges several per-subject tables into one wide table before
                // export.
                ExportComplexScoreReport(context);
            }
            else if ("ExportExamSubjectAnalysisScoreReport".Equals(action))
            {
                ExportExamSubjectAnalysisScoreReport(context);
            }
            else if ("ExportExamCompositeSubjectAnalysisScoreReport".Equals(action))
            {
                ExportExamCompositeSubjectAnalysisScoreReport(context);
            }
            else if ("ExportStudentTrackingAnalysisReport".Equals(action))
            {
                // The tracking reports build one column per selected exam for each chosen
                // indicator.
                ExportStudentTrackingAnalysisReport(context);
            }
            else if ("ExportStudentCompositeTrackingAnalysisReport".Equals(action))
            {
                ExportStudentCompositeTrackingAnalysisReport(context);
            }
            else if ("ExportClassTrackingAnalysisReport".Equals(action))
            {
                ExportClassTrackingAnalysisReport(context);
            }
            else if ("ExportClassCompositeTrackingAnalysisReport".Equals(action))
            {
                ExportClassCompositeTrackingAnalysisReport(context);
            }
            else if ("ExportStudentRankAndPercentileChangeAnalysisReport".Equals(action))
            {
                ExportStudentRankAndPercentileChangeAnalysisReport(context);
            }
            else if ("ExportStudentCompositeRankAndPercentileChangeAnalysisReport".Equals(action))
            {
                ExportStudentCompositeRankAndPercentileChangeAnalysisReport(context);
            }
            else if ("ExportAcademicTermScoreReport".Equals(action))
            {
                ExportAcademicTermScoreReport(context);
            }
            else if ("ExportAcademicYearScoreReport".Equals(action))
            {
                ExportAcademicYearScoreReport(context);
            }
            else if ("ExportTakeinExamStudentReport".Equals(action))
            {
                ExportTakeinExamStudentReport(context);
            }
            else if ("ExportExaminationPaperTopicReport".Equals(action))
            {
                ExportExaminationPaperTopicReport(context);
            }
            else if ("ImportExamineeNumber".Equals(action))
            {
                // ImportExamineeNumber reads the seven-column layout that
                // ExportTakeinExamStudentReport produces for target TakeinExam, so the two paths
                // form a round trip.
                ImportExamineeNumber(context);
            }
            else if ("ExportScoreByExamineeNumberTemplate".Equals(action))
            {
                ExportScoreByExamineeNumberTemplate(context);
            }
            else if ("ImportScoreByExamineeNumber".Equals(action))
            {
                // Unlike ImportScore, this import locates students by exam number and takes their
                // class from the exam's student list, not from the form.
                ImportScoreByExamineeNumber(context);
            }
            else if ("ExportSubjectScoreAndRankReport".Equals(action))
            {
                ExportSubjectScoreAndRankReport(context);
            }
            else if ("ExportCompositeSubjectScoreAndRankReport".Equals(action))
            {
                ExportCompositeSubjectScoreAndRankReport(context);
            }
        }
        /// <summary>
        /// Writes the two header rows that the teacher template and the teacher export share. Row 0
        /// holds the title across merged columns 0–5. Row 1 holds the six column names in the order
        /// ImportTeacher reads by position: code, name, birthday, education level, status,
        /// sequence. It also attaches drop-down and numeric validation to columns 3–5, from row 1
        /// down to row 65535, the last row index an .xls sheet has.
        /// </summary>
        private void CreateTeacherHeaderRow(ISheet sheet1, string strHeaderText)
        {
            IRow headerRow = sheet1.CreateRow(0);
            // 25 points of row height leaves room for the 20-point title font set below.
            headerRow.HeightInPoints = 25;
            headerRow.CreateCell(0).SetCellValue(strHeaderText);

            ICellStyle headStyle = hssfworkbook.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = hssfworkbook.CreateFont();
            font.FontHeightInPoints = 20;
            // A weight of 700 is the bold weight in the .xls font record; normal text uses 400.
            font.Boldweight = 700;
            headStyle.SetFont(font);
            headerRow.GetCell(0).CellStyle = headStyle;

            //combine the cells
            sheet1.AddMergedRegion(new CellRangeAddress(0, 0, 0, 5));
            
            IRow headerRow2 = sheet1.CreateRow(1);
            headerRow2.CreateCell(0).SetCellValue("教工编号");
            headerRow2.CreateCell(1).SetCellValue("姓名");
            headerRow2.CreateCell(2).SetCellValue("生日");
            headerRow2.CreateCell(3).SetCellValue("教育水平");           
            headerRow2.CreateCell(4).SetCellValue("状态");
            headerRow2.CreateCell(5).SetCellValue("序号");
            
            // A second, smaller style for the column-name row. Both styles are created on
            // hssfworkbook, so sheet1 has to belong to that same workbook.
            ICellStyle headStyle2 = hssfworkbook.CreateCellStyle();
            headStyle2.Alignment = HorizontalAlignment.Center;
            IFont font2 = hssfworkbook.CreateFont();
            font2.FontHeightInPoints = 10;
            font2.Boldweight = 700;
            headStyle2.SetFont(font2);
            headerRow2.GetCell(0).CellStyle = headStyle2;
            headerRow2.GetCell(1).CellStyle = headStyle2;
            headerRow2.GetCell(2).CellStyle = headStyle2;
            headerRow2.GetCell(3).CellStyle = headStyle2;
            headerRow2.GetCell(4).CellStyle = headStyle2;
            headerRow2.GetCell(5).CellStyle = headStyle2;
            //添加下拉框、下拉列表
            CellRangeAddressList rang0 = new CellRangeAddressList(1, 65535, 3, 3);
            // Education level is restricted to these five list entries. ImportTeacher stores the
            // cell text as is in Edulevel, so these strings become the stored values.
            DVConstraint constraint0 = DVConstraint.CreateExplicitListConstraint(new string[] { "专科", "本科", "硕士", "博士", "博士后" });
            HSSFDataValidation dataValidate0 = new HSSFDataValidation(rang0, constraint0);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate0); 
            CellRangeAddressList rang1 = new CellRangeAddressList(1, 65535, 4, 4);
            // ImportTeacher enables a teacher only for an exact match on the first entry; any
            // other text, the second entry included, disables.
            DVConstraint constraint1 = DVConstraint.CreateExplicitListConstraint(new string[] { "在岗", "离岗" });
            HSSFDataValidation dataValidate1 = new HSSFDataValidation(rang1, constraint1);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate1); 
            CellRangeAddressList rang2 = new CellRangeAddressList(1, 65535, 5, 5);
            // Sequence cells accept whole numbers from 0 to 65535 inclusive; the error box set on
            // the next line is what Excel shows on rejection.
            DVConstraint constraint2 = DVConstraint.CreateNumericConstraint(ValidationType.INTEGER, OperatorType.BETWEEN, "0", "65535");
            HSSFDataValidation dataValidate2 = new HSSFDataValidation(rang2, constraint2);
            dataValidate2.CreateErrorBox("您输错啦", "只能输入1到65535的整数");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate2);
        }
        /// <summary>
        /// Uses the same title layout as the teacher template (row 0, merged over columns 0–5),
        /// followed by a three-column name row: exam number, score and absence flag. These are
        /// positions 0, 1 and 2, which ImportScoreByExamineeNumber reads. Score cells are limited
        /// to decimals from 0 to 1000, and the absence column to a two-entry list.
        /// </summary>
        private void CreateScoreByExamineeNumberTemplate(ISheet sheet1, string strHeaderText)
        {
            IRow headerRow = sheet1.CreateRow(0);
            headerRow.HeightInPoints = 25;
            headerRow.CreateCell(0).SetCellValue(strHeaderText);

            ICellStyle headStyle = hssfworkbook.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = hssfworkbook.CreateFont();
            font.FontHeightInPoints = 20;
            font.Boldweight = 700;
            headStyle.SetFont(font);
            headerRow.GetCell(0).CellStyle = headStyle;

            //combine the cells
            sheet1.AddMergedRegion(new CellRangeAddress(0, 0, 0, 5));

            //create col names row
            IRow headerRow2 = sheet1.CreateRow(1);
            // Column 0 is compared with ExamstuInfo.Examnum on import and is read with
            // StringCellValue, so it has to hold text.
            headerRow2.CreateCell(0).SetCellValue("考号");
            headerRow2.CreateCell(1).SetCellValue("分数");
            headerRow2.CreateCell(2).SetCellValue("是否缺考");
            
            //设置样式
            ICellStyle headStyle2 = hssfworkbook.CreateCellStyle();
            headStyle2.Alignment = HorizontalAlignment.Center;
            IFont font2 = hssfworkbook.CreateFont();
            font2.FontHeightInPoints = 10;
            font2.Boldweight = 700;
            headStyle2.SetFont(font2);
            headerRow2.GetCell(0).CellStyle = headStyle2;
            headerRow2.GetCell(1).CellStyle = headStyle2;
            headerRow2.GetCell(2).CellStyle = headStyle2;
            
            //添加下拉框、下拉列表
            CellRangeAddressList rang0 = new CellRangeAddressList(1, 65535, 2, 2);
            // These are the exact strings the import compares against. The first marks the student
            // absent and clears any score; the second marks the student present.
            DVConstraint constraint0 = DVConstraint.CreateExplicitListConstraint(new string[] { "是", "否" });
            HSSFDataValidation dataValidate0 = new HSSFDataValidation(rang0, constraint0);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate0);
            CellRangeAddressList rang1 = new CellRangeAddressList(1, 65535, 1, 1);
            // The upper bound here is the fixed value 1000, whereas CreateScoreHeaderRow takes its
            // bound from the subject's full score.
            DVConstraint constraint1 = DVConstraint.CreateNumericConstraint(ValidationType.DECIMAL, OperatorType.BETWEEN, "0", "1000");
            HSSFDataValidation dataValidate1 = new HSSFDataValidation(rang1, constraint1);
            dataValidate1.CreateErrorBox("您输错啦", "只能输入1到1000的数字");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate1);
        }
        /// <summary>
        /// Writes a title row merged over columns 0–8 and a nine-column name row. The positions
        /// match what ImportStudent reads: code, name, birthday, enrolment year, status, sequence,
        /// phone, sex and address. Validation covers the year (integers 1990–2999), the status
        /// list, the sequence (0–65535) and the sex list. The birthday, phone and address columns
        /// have no constraint.
        /// </summary>
        private void CreateStudentHeaderRow(ISheet sheet1, string strHeaderText)
        {
            IRow headerRow = sheet1.CreateRow(0);
            headerRow.HeightInPoints = 25;
            headerRow.CreateCell(0).SetCellValue(strHeaderText);

            ICellStyle headStyle = hssfworkbook.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = hssfworkbook.CreateFont();
            font.FontHeightInPoints = 20;
            font.Boldweight = 700;
            headStyle.SetFont(font);
            headerRow.GetCell(0).CellStyle = headStyle;

            //combine the cells
            sheet1.AddMergedRegion(new CellRangeAddress(0, 0, 0, 8));

            IRow headerRow2 = sheet1.CreateRow(1);
            headerRow2.CreateCell(0).SetCellValue("学号");
            headerRow2.CreateCell(1).SetCellValue("姓名");
            headerRow2.CreateCell(2).SetCellValue("生日");
            headerRow2.CreateCell(3).SetCellValue("入学年份");            
            headerRow2.CreateCell(4).SetCellValue("状态");
            headerRow2.CreateCell(5).SetCellValue("序号");
            headerRow2.CreateCell(6).SetCellValue("电话");
            headerRow2.CreateCell(7).SetCellValue("性别");
            headerRow2.CreateCell(8).SetCellValue("地址");

            ICellStyle headStyle2 = hssfworkbook.CreateCellStyle();
            headStyle2.Alignment = HorizontalAlignment.Center;
            IFont font2 = hssfworkbook.CreateFont();
            font2.FontHeightInPoints = 10;
            font2.Boldweight = 700;
            headStyle2.SetFont(font2);
            headerRow2.GetCell(0).CellStyle = headStyle2;
            headerRow2.GetCell(1).CellStyle = headStyle2;
            headerRow2.GetCell(2).CellStyle = headStyle2;
            headerRow2.GetCell(3).CellStyle = headStyle2;
            headerRow2.GetCell(4).CellStyle = headStyle2;
            headerRow2.GetCell(5).CellStyle = headStyle2;
            headerRow2.GetCell(6).CellStyle = headStyle2;
            headerRow2.GetCell(7).CellStyle = headStyle2;
            headerRow2.GetCell(8).CellStyle = headStyle2;
            //添加下拉框、下拉列表
            CellRangeAddressList rang0 = new CellRangeAddressList(1, 65535, 3, 3);
            // Enrolment year example: 2021 is accepted, while 1989 or 2021.5 is rejected by Excel
            // with the error box set below.
            DVConstraint constraint0 = DVConstraint.CreateNumericConstraint(ValidationType.INTEGER, OperatorType.BETWEEN, "1990", "2999");
            HSSFDataValidation dataValidate0 = new HSSFDataValidation(rang0, constraint0);
            dataValidate0.CreateErrorBox("您输错啦", "只能输入1990到2999的整数");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate0); 
            CellRangeAddressList rang1 = new CellRangeAddressList(1, 65535, 4, 4);
            // ImportStudent tests only for the second entry. Anything else, including an empty
            // cell, keeps the student enabled.
            DVConstraint constraint1 = DVConstraint.CreateExplicitListConstraint(new string[] { "在校", "离校" });
            HSSFDataValidation dataValidate1 = new HSSFDataValidation(rang1, constraint1);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate1);

            CellRangeAddressList rang3 = new CellRangeAddressList(1, 65535, 5, 5);
            DVConstraint constraint2 = DVConstraint.CreateNumericConstraint(ValidationType.INTEGER, OperatorType.BETWEEN, "0", "65535");
            HSSFDataValidation dataValidate2 = new HSSFDataValidation(rang3, constraint2);
            dataValidate2.CreateErrorBox("您输错啦", "只能输入1到65535的整数");
            ((HSSFSheet)sheet1).AddValidationData(dataValidate2);
            CellRangeAddressList rang2 = new CellRangeAddressList(1, 65535, 7, 7);
            // Sex list. ImportStudent stores whatever text the cell holds, so these two strings
            // become the stored values.
            DVConstraint constraint = DVConstraint.CreateExplicitListConstraint(new string[] { "男", "女" });
            HSSFDataValidation dataValidate = new HSSFDataValidation(rang2, constraint);
            ((HSSFSheet)sheet1).AddValidationData(dataValidate); 
        }


        /// <summary>
        /// Lays out the score-entry sheet in one of two shapes chosen by inputtype and fills it
        /// from list, one row per ScoreInfo. Logical mode has one header row and the columns code,
        /// name, score, absent. Question mode has two header rows and one column per question from
        /// column 3 on. ImportScore reads these exact shapes back, skipping one or two rows
        /// respectively, so a change on either side needs the matching change on the other. Any
        /// other inputtype writes nothing to the sheet.
        /// </summary>
        private void CreateScoreHeaderRow(ISheet sheet, int inputtype, IList<ScoreInfo> list, decimal fullscore)
        {
            //依成绩录入方式创建表头
            if (inputtype == (int)InputtypeEnum.logical)
            {
                //create col names row
                IRow headerRow = sheet.CreateRow(0);
                // Row 0 is the only header in this mode. Data starts at row 1, and the logical
                // branch of ImportScore skips exactly one row.
                headerRow.CreateCell(0).SetCellValue("学号");
                headerRow.CreateCell(1).SetCellValue("姓名");
                headerRow.CreateCell(2).SetCellValue("分数");
                headerRow.CreateCell(3).SetCellValue("是否缺考");
                //添加下拉框、下拉列表
                CellRangeAddressList rang2 = new CellRangeAddressList(1, 65535, 3, 3);
                DVConstraint constraint = DVConstraint.CreateExplicitListConstraint(new string[] { "是", "否" });
                HSSFDataValidation dataValidate = new HSSFDataValidation(rang2, constraint);
                ((HSSFSheet)sheet).AddValidationData(dataValidate); 
                CellRangeAddressList rang1 = new CellRangeAddressList(1, 65535, 2, 2);
                // The upper bound comes from the subject's full score. With fullscore 150 the cell
                // accepts 0 to 150 inclusive, and the error text quotes 150.
                DVConstraint constraint1 = DVConstraint.CreateNumericConstraint(ValidationType.DECIMAL, OperatorType.BETWEEN, "0", Convert.ToString(fullscore));
                HSSFDataValidation dataValidate1 = new HSSFDataValidation(rang1, constraint1);
                dataValidate1.CreateErrorBox("您输错啦", "只能输入0到满分值"+Convert.ToString(fullscore)+"的数");
                ((HSSFSheet)sheet).AddValidationData(dataValidate1);
                //内容
                for (int i = 0; i < list.Count; i++)
                {
                    ScoreInfo scoreInfo = list[i];
                    // The row index is i + 1 because row 0 is the header; list order becomes sheet
                    // order.
                    IRow dataRow = sheet.CreateRow(i + 1);
                    dataRow.CreateCell(0).SetCellValue(scoreInfo.Stuinfo.Stcode);
                    dataRow.CreateCell(1).SetCellValue(scoreInfo.Stuinfo.Stname);
                    // A null score leaves the cell out instead of writing 0, so a blank score
                    // stays blank when the sheet comes back.
                    if (scoreInfo.Score != null) dataRow.CreateCell(2).SetCellValue(Convert.ToDouble(scoreInfo.Score));
                    // IsAbsent is compared with AbsenceEnum.no. Any other non-null value is shown
                    // as absent, and null leaves the cell out.
                    if (scoreInfo.IsAbsent != null) dataRow.CreateCell(3).SetCellValue(Convert.ToInt32(scoreInfo.IsAbsent) == (int)AbsenceEnum.no ? "否" : "是");
                }
            }
            else if (inputtype == (int)InputtypeEnum.question)
            {
                // Freezes columns 0–2 (code, name, absence) so they stay visible while scrolling
                // across the question columns; no rows are frozen.
                sheet.CreateFreezePane(3, 0, 3, 0);
                //create col names row
                IRow headerRow = sheet.CreateRow(0);

                headerRow.CreateCell(0).SetCellValue("学号");
                headerRow.CreateCell(1).SetCellValue("姓名");
                headerRow.CreateCell(2).SetCellValue("是否缺考");
                // The three fixed labels each span rows 0 and 1 so they sit beside the two-row
                // question headers.
                sheet.AddMergedRegion(new CellRangeAddress(0, 1, 0, 0));
                sheet.AddMergedRegion(new CellRangeAddress(0, 1, 1, 1));
                sheet.AddMergedRegion(new CellRangeAddress(0, 1, 2, 2));
                IRow headerRow2 = sheet.CreateRow(1);
                //添加下拉框、下拉列表
                CellRangeAddressList rang2 = new CellRangeAddressList(1, 65535, 2, 2);
                DVConstraint constraint = DVConstraint.CreateExplicitListConstraint(new string[] { "是", "否" });
                HSSFDataValidation dataValidate = new HSSFDataValidation(rang2, constraint);
                ((HSSFSheet)sheet).AddValidationData(dataValidate); 
                //添加标题
                for (int x = 0; x < list.Count; x++)
                {
                    ScoreInfo scoreInfo = list[x];
                    #region 添加标题
                    // Question headers come only from the first ScoreInfo's QsList. Every later
                    // student's QsList is written by index, so all lists have to hold the same
                    // questions in the same order. An empty list produces a sheet with no question
                    // columns at all.
                    if (x == 0)
                    {
                        int templhid = 3;
                        foreach (QuesscoreInfo qsinfo in scoreInfo.QsList)
                        {
                            // The row 0 label is primary.sub; for example, question 3 part 2 gives
                            // "3.2". ImportScore splits this text on '.' and parses both halves as
                            // integers to recover the pair, so the format has to stay exactly
                            // this.
                            headerRow.CreateCell(templhid).SetCellValue(qsinfo.PrimaryQuesSeq + "." + qsinfo.SubQuesSeq);

                            // Row 1 is for display only: the question type plus its full mark.
                            // ImportScore skips this row.
                            headerRow2.CreateCell(templhid).SetCellValue(qsinfo.QuesType + "(满分:" + qsinfo.QuesScore + "分)");

                            CellRangeAddressList rang1 = new CellRangeAddressList(1, 65535, templhid, templhid);
                            // Each question column gets its own decimal bound, taken from that
                            // question's QuesScore.
                            DVConstraint constraint1 = DVConstraint.CreateNumericConstraint(ValidationType.DECIMAL, OperatorType.BETWEEN, "0", Convert.ToString(qsinfo.QuesScore));
                            HSSFDataValidation dataValidate1 = new HSSFDataValidation(rang1, constraint1);
                            dataValidate1.CreateErrorBox("您输错啦", "只能输入0到满分值" + Convert.ToString(qsinfo.QuesScore) + "的数");
                            ((HSSFSheet)sheet).AddValidationData(dataValidate1);
                            // The next question goes one column to the right. Column 3 is the
                            // first question column because columns 0–2 are fixed.
                            templhid++;
                        }
                    }
                    #endregion

                    #region 添加记录
                    // The row index is x + 2 because rows 0 and 1 both hold headers in this mode.
                    IRow dataRow = sheet.CreateRow(x + 2);
                    dataRow.CreateCell(0).SetCellValue(scoreInfo.Stuinfo.Stcode);
                    dataRow.CreateCell(1).SetCellValue(scoreInfo.Stuinfo.Stname);
                    if (scoreInfo.IsAbsent != null) dataRow.CreateCell(2).SetCellValue(Convert.ToInt32(scoreInfo.IsAbsent) == (int)AbsenceEnum.no ? "否" : "是");
                    for (int y = 0; y < scoreInfo.QsList.Count; y++)
                    {
                        QuesscoreInfo qsinfo = scoreInfo.QsList[y];
                        // Question y lands in column y + 3, the same column where its header was
                        // placed from the first student's list.
                        if (qsinfo.Score != null) dataRow.CreateCell(y + 3).SetCellValue(Convert.ToDouble(qsinfo.Score));
                    }
                    #endregion
                }
            }
        }
        /// <summary>
        /// Streams an empty teacher import template: a new workbook, one sheet, the two header rows
        /// with validation, then the bytes. cacheid is read before the try so the catch can still
        /// record the outcome under it.
        /// </summary>
        private void ExportTeacherTemplate(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"]; 
            try
            {
                //Excel的Response
                string downloadFileName = "教师导入模板.xls";
                context.Response.ContentType = "application/vnd.ms-excel";
                // The download name is URL-encoded so its non-ASCII characters can travel in the
                // Content-Disposition header.
                context.Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", HttpUtility.UrlEncode(downloadFileName)));

                // HttpResponse.Clear empties buffered body content only, so the content type and
                // disposition header set just above are kept.
                context.Response.Clear();

                // Has to run before the header helper, which builds its styles on hssfworkbook.
                this.InitializeWorkbook();
                ISheet sheet1 = hssfworkbook.CreateSheet("教师列表");

                //make a header row
                string strHeaderText = "教师导入模板";
                this.CreateTeacherHeaderRow(sheet1, strHeaderText);

                // Each request on this path waits half a second before the bytes are written; the
                // same pause appears in most exports and imports in this handler.
                Thread.Sleep(500);
                // ToArray copies every byte written to the MemoryStream whatever its position, so
                // the stream does not need rewinding after Write.
                context.Response.BinaryWrite(WriteToStream().ToArray());
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                // On failure, headers and any partial body are discarded, so the response does not
                // carry a truncated file under the .xls content type; the outcome then exists only
                // in the cache entry.
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                // The state is a single-quoted two-element literal, status then message, stored
                // under cacheid + "-state". Every state write in this handler uses this key and
                // shape, with 'done' or 'error' as the status.
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }
        /// <summary>
        /// Follows the same flow as ExportTeacherTemplate but with the three-column exam-number
        /// layout. The template is not tied to any exam, class or subject, so cacheid is the only
        /// form value read.
        /// </summary>
        private void ExportScoreByExamineeNumberTemplate(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                //Excel的Response
                string downloadFileName = "按考号录入成绩模板.xls";
                context.Response.ContentType = "application/vnd.ms-excel";
                context.Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", HttpUtility.UrlEncode(downloadFileName)));

                context.Response.Clear();

                this.InitializeWorkbook();
                ISheet sheet1 = hssfworkbook.CreateSheet("按考号录入成绩模板");

                //make a header row
                string strHeaderText = "按考号录入成绩模板";
                this.CreateScoreByExamineeNumberTemplate(sheet1, strHeaderText);

                Thread.Sleep(500);
                context.Response.BinaryWrite(WriteToStream().ToArray());
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }
        private void ExportStudentTemplate(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            // ayid and year are parsed with Guid.Parse and int.Parse before the try. A missing or
            // malformed value therefore throws out of ProcessRequest, and no cache state is
            // written for this cacheid.
            Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
            int year = int.Parse(context.Request.Form["year"]);
            try
            {
                //Excel的Response
                string downloadFileName = "学生导入模板.xls";
                context.Response.ContentType = "application/vnd.ms-excel";
                context.Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", HttpUtility.UrlEncode(downloadFileName)));

                context.Response.Clear();

                this.InitializeWorkbook();
                ISheet sheet1 = hssfworkbook.CreateSheet("学生列表");

                //make a header row
                string strHeaderText = "学生导入模板";
                this.CreateStudentHeaderRow(sheet1, strHeaderText);

                Thread.Sleep(500);
                context.Response.BinaryWrite(WriteToStream().ToArray());
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Reads the first uploaded file as an .xls workbook and turns every row after the first
        /// two into a TcInfo by fixed column position. The whole list goes to
        /// TcBLL.Instance.AddBatch in one call. The cache state reports the count AddBatch returns
        /// in sum, or one of three error messages: failure, wrong extension or no file. Unlike the
        /// export catches, this catch leaves the response untouched.
        /// </summary>
        private void ImportTeacher(HttpContext context)
        {
            // The body is never written; text/html is only the declared type of the empty
            // response.
            context.Response.ContentType = "text/html";
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                HttpFileCollection uploadFiles = context.Request.Files;
                StringBuilder sbHTML = new StringBuilder("[");
                Thread.Sleep(500);
                if (uploadFiles.Count > 0)
                {

                    // Only uploadFiles[0] is used; any further files in the same post are ignored.
                    HttpPostedFile file = uploadFiles[0];
                    // The extension test is an ordinal, case-sensitive comparison. "a.xls" passes,
                    // while "a.XLS" or an .xlsx file falls through to the extension error. An
                    // empty file gets the same message.
                    if (file.ContentLength > 0 && System.IO.Path.GetExtension(file.FileName) == ".xls")
                    {
                        IList<TcInfo> list = new List<TcInfo>();
                        // Loading the upload into the shared field replaces any workbook this
                        // handler held. HSSFWorkbook parses only the binary .xls format.
                        hssfworkbook = new HSSFWorkbook(file.InputStream);

                        ISheet sheet = hssfworkbook.GetSheetAt(0);
                        System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                        int i = 0;
                        while (rows.MoveNext())
                        {
                            // The first two rows the enumerator yields are taken as the title and
                            // column-name rows that CreateTeacherHeaderRow writes. For example, a
                            // file with a title, a header and three teachers gives three TcInfo
                            // objects.
                            if (i <= 1)
                            {
                                i++;
                                continue;
                            }
                            HSSFRow row1 = (HSSFRow)rows.Current;
                            TcInfo tcinfo = new TcInfo();
                            // Code and name are read with StringCellValue. A row where either cell
                            // is missing or not text makes this line throw, and the catch then
                            // abandons the entire batch with the generic failure.
                            tcinfo.Tccode = row1.GetCell(0).StringCellValue;
                            tcinfo.Tcname = row1.GetCell(1).StringCellValue;
                            DateTime datetime;
                            // Birthday is optional. It is read as text and kept only if
                            // DateTime.TryParse accepts it, such as the yyyy-MM-dd text
                            // ExportTeacher writes; otherwise Birthday stays unset.
                            if (row1.GetCell(2) != null && DateTime.TryParse(row1.GetCell(2).StringCellValue, out datetime)) tcinfo.Birthday = datetime;
                            tcinfo.Edulevel = row1.GetCell(3).StringCellValue;
                            // An exact match on the on-duty string enables the teacher; any other
                            // text, the off-duty entry included, disables.
                            tcinfo.Status = (row1.GetCell(4).StringCellValue == "在岗" ? (int)StatusEnum.enable : (int)StatusEnum.disable);
                            int result;
                            if (row1.GetCell(5) != null)
                            {
                                // The numeric cell is round-tripped through text. 12.0 prints as
                                // "12" and parses, while 12.5 prints as "12.5", fails int.TryParse
                                // and leaves Seq unset.
                                if (int.TryParse(row1.GetCell(5).NumericCellValue.ToString(), out result)) tcinfo.Seq = result;
                            }
                            list.Add(tcinfo);
                        }

                        int sum, num;
                        // All rows are sent in one call. The success message shows only sum.
                        if (TcBLL.Instance.AddBatch(list,out sum,out num))
                        {
                            HttpRuntime.Cache[cacheid + "-state"] = @"['done', '成功导入" + sum + "条记录']";
                        }
                        else
                        {
                            HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
                        }
                        return;
                    }
                    HttpRuntime.Cache[cacheid + "-state"] = @"['error', '扩展名只允许为xls的excel文件']";
                    return;
                }
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入文件不能为空']";
                return;

            }
            catch (Exception e)
            {
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
            }
        }

        /// <summary>
        /// Builds the teacher list workbook directly. It writes the shared header rows, then one
        /// data row per teacher from TcBLL.GetAllTeacher filtered by the posted education level,
        /// then column widths sized to the longest entry in each column. Widths are measured in
        /// code page 936 (GBK) bytes, where an ASCII character counts 1 and a Chinese character 2.
        /// A Chinese character therefore weighs twice an ASCII one.
        /// </summary>
        private void ExportTeacher(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string edulevel = context.Request.Form["edulevel"];
            string filename = context.Request.Form["filename"];
            try
            {
                //Excel的Response
                context.Response.ContentType = "application/vnd.ms-excel";
                // A blank filename falls back to test.xls. Otherwise ".xls" is appended before
                // encoding, so the caller supplies the name without an extension.
                context.Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", (string.IsNullOrWhiteSpace(filename)?"test.xls":HttpUtility.UrlEncode(filename + ".xls"))));

                context.Response.Clear();

                this.InitializeWorkbook();
                ISheet sheet1 = hssfworkbook.CreateSheet("教师列表");

                //make a header row
                string strHeaderText = "教师列表" + edulevel;
                // The education level filter is appended to the title text; an absent field adds
                // nothing to it.
                this.CreateTeacherHeaderRow(sheet1, strHeaderText);

                //根据query参数获取教师列表
                IList<TcInfo> list = new List<TcInfo>();
                // One running maximum per column, with indexes 0–5 in header order.
                int[] maxlength = new int[6] { 0, 0, 0, 0, 0, 0 };
                foreach (string str in new string[6] { "教工编号", "姓名", "生日", "教育水平", "状态", "序号" })
                {
                    // Seeds each maximum with the byte length of its header label, so no column is
                    // narrower than its heading; a four-character Chinese label, for example, is 8
                    // bytes. IndexOf on an identical literal array maps each label to its own
                    // position.
                    maxlength[System.Array.IndexOf(new string[6] { "教工编号", "姓名", "生日", "教育水平", "状态", "序号" }, str)] = System.Text.Encoding.GetEncoding(936).GetBytes(str).Length;
                }

                // GetAllTeacher fills list through ref and returns whether it succeeded. On false
                // the sheet keeps only its headers, widths still come from the labels, and the
                // export still reports success.
                if (TcBLL.Instance.GetAllTeacher(ref list, (edulevel ?? "")))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        TcInfo row = list[i];
                        // Data starts at row 2, below the title and column-name rows.
                        IRow dataRow = sheet1.CreateRow(i + 2);
                        int length;
                        dataRow.CreateCell(0).SetCellValue(row.Tccode);
                        // The assignment inside the condition measures the value and raises the
                        // maximum only when this value is longer.
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(row.Tccode).Length) > maxlength[0])
                            maxlength[0] = length;

                        dataRow.CreateCell(1).SetCellValue(row.Tcname);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(row.Tcname).Length) > maxlength[1])
                            maxlength[1] = length;

                        // Birthday and Seq are nullable. A null leaves the cell empty and does not
                        // affect the width.
                        if (row.Birthday != null)
                        {
                            dataRow.CreateCell(2).SetCellValue(Convert.ToDateTime(row.Birthday).ToString("yyyy-MM-dd"));
                            if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToDateTime(row.Birthday).ToString("yyyy-MM-dd")).Length) > maxlength[2])
                                maxlength[2] = length;
                        }

                        dataRow.CreateCell(3).SetCellValue(row.Edulevel);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(row.Edulevel).Length) > maxlength[3])
                            maxlength[3] = length;

                        dataRow.CreateCell(4).SetCellValue(row.Status == (int)StatusEnum.enable ? "在岗" : "离岗");
                        // Status width is measured from the fixed off-duty text rather than from
                        // the value written. Both status strings are two Chinese characters, so
                        // the result is 4 bytes either way.
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes("离岗").Length) > maxlength[4])
                            maxlength[4] = length;

                        if (row.Seq != null)
                        {
                            dataRow.CreateCell(5).SetCellValue(Convert.ToInt32(row.Seq));
                            if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToString(row.Seq)).Length) > maxlength[5])
                                maxlength[5] = length;
                        }
                    }
                }
                for (int z = 0; z < 6; z++)
                {
                    // Width is in 1/256ths of a character. A longest entry of 8 bytes plus 2 of
                    // padding gives (8+2)*256 = 2560, about ten characters.
                    sheet1.SetColumnWidth(z, (maxlength[z] + 2) * 256);
                }
                context.Response.BinaryWrite(WriteToStream().ToArray());
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Builds the student list the same way ExportTeacher builds the teacher list: nine
        /// columns, rows from StuBLL.GetAllStudents for the posted year and optional class id, and
        /// byte-length column sizing. The sheet is named after the grade, with the class name
        /// appended after "--" only when a class id was posted.
        /// </summary>
        private void ExportStudent(HttpContext context)
        {
            string grname = context.Request.Form["grname"];
            string clname = context.Request.Form["clname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                // year is parsed inside the try here, so a bad value produces the export error
                // state rather than escaping the handler.
                int year = int.Parse(context.Request.Form["year"]);
                string clid = context.Request.Form["clid"];
                //Excel的Response
                context.Response.ContentType = "application/vnd.ms-excel";
                context.Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", (string.IsNullOrWhiteSpace(filename)?"test.xls":HttpUtility.UrlEncode(filename + ".xls"))));

                context.Response.Clear();

                this.InitializeWorkbook();
                // clid stays a raw string. Here it only decides whether the class name joins the
                // sheet name, and GetAllStudents receives it as is.
                ISheet sheet1 = hssfworkbook.CreateSheet(grname + (string.IsNullOrWhiteSpace(clid) ? "" : "--" + clname));

                //make a header row
                string strHeaderText = "学生列表";
                this.CreateStudentHeaderRow(sheet1, strHeaderText);

                int[] maxlength = new int[9] { 0, 0, 0, 0, 0, 0, 0, 0,0 };
                foreach (string str in new string[9] { "学号", "姓名", "生日", "入学年份", "状态", "序号", "电话", "性别", "地址"})
                {
                    maxlength[System.Array.IndexOf(new string[9] { "学号", "姓名", "生日", "入学年份", "状态", "序号", "电话", "性别", "地址" }, str)] = System.Text.Encoding.GetEncoding(936).GetBytes(str).Length;
                }
                IList<Entity.StuInfo> list = new List<StuInfo>();
                if (StuBLL.Instance.GetAllStudents(ref list, year, clid))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        int length;
                        Entity.StuInfo row = list[i];
                        IRow dataRow = sheet1.CreateRow(i + 2);
                        dataRow.CreateCell(0).SetCellValue(row.Stcode);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(row.Stcode).Length) > maxlength[0])
                            maxlength[0] = length;
                        dataRow.CreateCell(1).SetCellValue(row.Stname);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(row.Stname).Length) > maxlength[1])
                            maxlength[1] = length;
                        if (row.Birthday != null)
                        {
                            dataRow.CreateCell(2).SetCellValue(Convert.ToDateTime(row.Birthday).ToString("yyyy-MM-dd"));
                            if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToDateTime(row.Birthday).ToString("yyyy-MM-dd")).Length) > maxlength[2])
                                maxlength[2] = length;
                        }
                        // The enrolment-year column is filled from the student's class
                        // (Clinfo.Year).
                        dataRow.CreateCell(3).SetCellValue(row.Clinfo.Year);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToString(row.Clinfo.Year)).Length) > maxlength[3])
                            maxlength[3] = length;
                        dataRow.CreateCell(4).SetCellValue(row.Status == (int)StatusEnum.enable ? "在校" : "离校");
                        // As with teachers, the status width uses a fixed string; both status
                        // labels have the same byte length.
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes("在校").Length) > maxlength[4])
                            maxlength[4] = length;
                        if (row.Seq != null)
                        {
                            dataRow.CreateCell(5).SetCellValue(Convert.ToInt32(row.Seq));
                            if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToString(row.Seq)).Length) > maxlength[5])
                                maxlength[5] = length;
                        }
                        dataRow.CreateCell(6).SetCellValue(row.Tel);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToString(row.Tel)).Length) > maxlength[6])
                            maxlength[6] = length;
                        dataRow.CreateCell(7).SetCellValue(row.Sex);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToString(row.Sex)).Length) > maxlength[7])
                            maxlength[7] = length;
                        dataRow.CreateCell(8).SetCellValue(row.Addr);
                        if ((length = System.Text.Encoding.GetEncoding(936).GetBytes(Convert.ToString(row.Addr)).Length) > maxlength[8])
                            maxlength[8] = length;
                    }
                }
                for (int z = 0; z < 9; z++)
                {
                    // Nine columns here against six for teachers; the loop bound has to match the
                    // length of maxlength.
                    sheet1.SetColumnWidth(z, (maxlength[z] + 2) * 256);
                }
                context.Response.BinaryWrite(WriteToStream().ToArray());
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Works like ImportTeacher for the nine-column student template. Each row after the first
        /// two becomes a StuInfo, every one assigned the posted class id and grade year, and the
        /// list goes to StuBLL.AddBatch in one call.
        /// </summary>
        private void ImportStudent(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                HttpFileCollection uploadFiles = context.Request.Files;
                StringBuilder sbHTML = new StringBuilder("[");
                Thread.Sleep(500);
                if (uploadFiles.Count > 0)
                {

                    HttpPostedFile file = uploadFiles[0];
                    if (file.ContentLength > 0 && System.IO.Path.GetExtension(file.FileName) == ".xls")
                    {
                        IList<StuInfo> list = new List<StuInfo>();
                        hssfworkbook = new HSSFWorkbook(file.InputStream);

                        ISheet sheet = hssfworkbook.GetSheetAt(0);
                        System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                        int i = 0;
                        while (rows.MoveNext())
                        {
                            if (i <= 1)
                            {
                                i++;
                                continue;
                            }
                            HSSFRow row1 = (HSSFRow)rows.Current;
                            StuInfo stuinfo = new StuInfo();
                            // Excel may store a student code as a number. A numeric cell is
                            // converted back to text, so 20230015 becomes "20230015"; a text cell
                            // is used as is.
                            stuinfo.Stcode = row1.GetCell(0).CellType == CellType.Numeric ? Convert.ToString(row1.GetCell(0).NumericCellValue) : row1.GetCell(0).StringCellValue;
                            stuinfo.Stname = row1.GetCell(1).StringCellValue;
                            DateTime datetime;
                            if (row1.GetCell(2) != null && DateTime.TryParse(row1.GetCell(2).StringCellValue, out datetime)) stuinfo.Birthday = datetime;
                            int result;
                            if (row1.GetCell(3) != null)
                            {
                                double d = row1.GetCell(3).NumericCellValue;
                                // Uses the same text round trip as Seq: 2021.0 becomes 2021, while
                                // a fractional value fails and leaves Startyear unset.
                                if (int.TryParse(d.ToString(), out result)) stuinfo.Startyear = result;
                            }
                            // The default is enabled. Only the exact leaving-school text switches
                            // a student to disabled, so a blank status cell imports as enabled.
                            stuinfo.Status = (int)StatusEnum.enable;
                            if (row1.GetCell(4) != null)
                            {
                                if (row1.GetCell(4).StringCellValue == "离校")
                                    stuinfo.Status = (int)StatusEnum.disable;
                            }
                            if (row1.GetCell(5) != null)
                            {
                                if (int.TryParse(row1.GetCell(5).NumericCellValue.ToString(), out result)) stuinfo.Seq = result;
                            }
                            // Missing phone, sex or address cells become empty strings rather than
                            // null.
                            stuinfo.Tel = row1.GetCell(6) != null ? row1.GetCell(6).StringCellValue : "";
                            stuinfo.Sex = row1.GetCell(7) != null ? row1.GetCell(7).StringCellValue : "";
                            stuinfo.Addr = row1.GetCell(8) != null ? row1.GetCell(8).StringCellValue : "";
                            // clid and year come from the form, not the sheet, and are parsed
                            // again on every row. A missing or malformed field fails the whole
                            // import through the catch.
                            stuinfo.Clinfo.Clid = Guid.Parse(context.Request.Form["clid"]);
                            stuinfo.Grade = int.Parse(context.Request.Form["year"]);
                            list.Add(stuinfo);
                        }

                        int sum, num;
                        // sum supplies the count shown in the success message; a false return
                        // gives the generic import failure.
                        if (StuBLL.Instance.AddBatch(list,out sum, out num))
                        {
                            HttpRuntime.Cache[cacheid + "-state"] = @"['done', '成功导入" + sum + "条记录']";
                        }
                        else
                        {
                            HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
                        }
                        return;
                    }
                    HttpRuntime.Cache[cacheid + "-state"] = @"['error', '扩展名只允许为xls的excel文件']";
                    return;
                }
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入文件不能为空']";
                return;

            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
            }
        }

        /// <summary>
        /// Builds a score-entry sheet already filled with the class's students for one exam and
        /// subject. GetInputtypeByEsid decides the layout and also returns the subject's full
        /// score. The matching ExamBLL fetch fills list, and CreateScoreHeaderRow writes it. An
        /// input type other than logical or question throws ArgumentException, which the catch
        /// turns into the export error state.
        /// </summary>
        private void ExportScoreTemplate(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                // The exid field may carry extra parts after '|'. Only the text before the first
                // '|' is parsed, so "<guid>|x" yields the guid.
                string[] alloption = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloption[0]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string exname = context.Request.Form["exname"];
                string clname = context.Request.Form["clname"];
                string subname = context.Request.Form["subname"];
                string downloadFileName = exname + "_" + clname + "_录入模板.xls";
                context.Response.ContentType = "application/vnd.ms-excel";
                context.Response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", HttpUtility.UrlEncode(downloadFileName)));

                context.Response.Clear();

                this.InitializeWorkbook();
                // The sheet takes the subject name, or a fixed label when none was posted.
                ISheet sheet1 = hssfworkbook.CreateSheet(string.IsNullOrWhiteSpace(subname) ? "录入成绩" : subname);

                IList<ScoreInfo> list = new List<ScoreInfo>();
                decimal fullscore = 0.0m;
                int inputtype, num;
                // Returns the input type as an int, compared with InputtypeEnum below. fullscore
                // is set through out and becomes the bound of the score validation.
                inputtype = ExamBLL.Instance.GetInputtypeByEsid(exid, subid, out fullscore, out num);
                if (inputtype == (int)InputtypeEnum.logical)
                {
                    // list is filled by ref and the fetch's return value is not checked, so an
                    // empty result still yields a header-only template.
                    ExamBLL.Instance.GetExamstuScoreTable(ref list, exid, clid, subid,out num);
                    this.CreateScoreHeaderRow(sheet1, inputtype, list, fullscore);
                }
                else if (inputtype == (int)InputtypeEnum.question)
                {
                    ExamBLL.Instance.GetExamstuQuestionScoreTable(ref list, exid, clid, subid, out num);
                    this.CreateScoreHeaderRow(sheet1, inputtype, list, fullscore);
                }
                else
                {
                    throw new ArgumentException("参数异常");
                }

                Thread.Sleep(500);
                context.Response.BinaryWrite(WriteToStream().ToArray());
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Reads a filled score sheet back for one exam, class and subject. The expected layout
        /// comes from the same GetInputtypeByEsid call the template export uses, so a sheet has to
        /// be imported while the input type is unchanged. Logical sheets give one score per student
        /// and go to ImportExamstuScore. Question sheets give one QuesscoreInfo per question column
        /// and go to ImportExamstuQuestionScore. The count reported is result2 from those calls.
        /// </summary>
        private void ImportScore(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] alloption = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloption[0]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                HttpFileCollection uploadFiles = context.Request.Files;
                StringBuilder sbHTML = new StringBuilder("[");
                Thread.Sleep(500);
                if (uploadFiles.Count > 0)
                {

                    HttpPostedFile file = uploadFiles[0];
                    if (file.ContentLength > 0 && System.IO.Path.GetExtension(file.FileName) == ".xls")
                    {
                        hssfworkbook = new HSSFWorkbook(file.InputStream);
                        ISheet sheet = hssfworkbook.GetSheetAt(0);
                        decimal fullscore = 0.0m;
                        int inputtype, num;
                        IList<ScoreInfo> list = new List<ScoreInfo>();
                        inputtype = ExamBLL.Instance.GetInputtypeByEsid(exid, subid, out fullscore, out num);
                        // A sheet whose input type is neither logical nor question reaches the
                        // throw below, and the catch records the import failure.
                        if (inputtype == (int)InputtypeEnum.logical)
                        {
                            System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                            int i = 0;
                            while (rows.MoveNext())
                            {
                                // Logical mode has only one header row, matching
                                // CreateScoreHeaderRow.
                                if (i == 0)
                                {
                                    i++;
                                    continue;
                                }
                                HSSFRow row1 = (HSSFRow)rows.Current;
                                ScoreInfo scoreinfo = new ScoreInfo();
                                // Students are identified by code and name read as text; the exam,
                                // class and subject ids are filled from the form further down.
                                scoreinfo.Stuinfo.Stcode = row1.GetCell(0).StringCellValue;
                                scoreinfo.Stuinfo.Stname = row1.GetCell(1).StringCellValue;
                                decimal result;
                                if (row1.GetCell(2) != null) {
                                    // Any numeric score marks the student present, for example
                                    // 87.5 → "87.5" → 87.5m.
                                    double v = row1.GetCell(2).NumericCellValue;
                                    if (decimal.TryParse(v.ToString(), out result))
                                    {
                                        scoreinfo.Score = result;
                                        scoreinfo.IsAbsent = (int)AbsenceEnum.no;
                                    }
                                }
                                // The absence column is applied after the score, so it wins. A row
                                // holding 90 and the yes entry ends with no score and marked
                                // absent. A row with no score and no flag leaves IsAbsent at its
                                // default.
                                if (row1.GetCell(3) != null && row1.GetCell(3).StringCellValue == "否") scoreinfo.IsAbsent = (int)AbsenceEnum.no;
                                if (row1.GetCell(3) != null && row1.GetCell(3).StringCellValue == "是")
                                {
                                    scoreinfo.Score = null;
                                    scoreinfo.IsAbsent = (int)AbsenceEnum.yes;
                                }
                                scoreinfo.Examinfo.Exid = exid;
                                scoreinfo.Clinfo.Clid = clid;
                                scoreinfo.Subinfo.Subid = subid;

                                list.Add(scoreinfo);
                            }
                            int result2 = 0;
                            ExamBLL.Instance.ImportExamstuScore(list, out result2, out num);
                            HttpRuntime.Cache[cacheid + "-state"] = @"['done', '成功导入" + result2 + "条记录']";
                        }
                        else if (inputtype == (int)InputtypeEnum.question)
                        {
                            // Maps a sheet column index to its {primary, sub} question sequence,
                            // built from header row 0.
                            Dictionary<int, int[]> qshids = new Dictionary<int, int[]>();
                            System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                            int index = 0;
                            while (rows.MoveNext())
                            {
                                HSSFRow row1 = (HSSFRow)rows.Current;
                                //第一行是标题，记住题目序号
                                if (index == 0)
                                {
                                    // LastCellNum is one past the last cell index, so hid covers
                                    // every cell from 3 to the end. A header "2.1" in column 5
                                    // gives qshids[5] = {2, 1}. A header without a '.', or with
                                    // non-numeric parts, throws here and fails the whole import.
                                    for (int hid = 3; hid < row1.LastCellNum; hid++)
                                    {
                                        int[] tempSeq = new int[2];
                                        string str = row1.GetCell(hid).StringCellValue;
                                        tempSeq[0] = int.Parse(str.Split('.')[0]);
                                        tempSeq[1] = int.Parse(str.Split('.')[1]);
                                        qshids.Add(hid, tempSeq);
                                    }
                                    index++;
                                    continue;
                                }
                                else if (index == 1)
                                {
                                    // Row 1 carries only question types and full marks.
                                    index++;
                                    continue;
                                }
                                ScoreInfo scoreinfo = new ScoreInfo();
                                scoreinfo.Stuinfo.Stcode = row1.GetCell(0).StringCellValue;
                                scoreinfo.Stuinfo.Stname = row1.GetCell(1).StringCellValue;
                                // Absence comes from the flag alone here; unlike the logical
                                // branch, entered question scores do not set IsAbsent.
                                if (row1.GetCell(2) != null && row1.GetCell(2).StringCellValue == "否")
                                {
                                    scoreinfo.IsAbsent = (int)AbsenceEnum.no;
                                }
                                if (row1.GetCell(2) != null && row1.GetCell(2).StringCellValue == "是")
                                {
                                    scoreinfo.IsAbsent = (int)AbsenceEnum.yes;
                                }
                                scoreinfo.Examinfo.Exid = exid;
                                scoreinfo.Clinfo.Clid = clid;
                                scoreinfo.Subinfo.Subid = subid;
                                // The loop runs to this row's own LastCellNum, so a row with
                                // trailing empty cells yields fewer QuesscoreInfo entries than
                                // there are questions.
                                for (int qsid = 3; qsid < row1.LastCellNum; qsid++)
                                {
                                    QuesscoreInfo qsinfo = new QuesscoreInfo();
                                    try
                                    {

                                        int[] tempArray = new int[2];
                                        // When the column has no header entry, TryGetValue sets
                                        // tempArray to null, the index below throws, and the empty
                                        // catch still lets an entry with no sequence or score be
                                        // added. A non-numeric cell likewise leaves Score unset.
                                        qshids.TryGetValue(qsid, out tempArray);
                                        qsinfo.PrimaryQuesSeq = tempArray[0];
                                        qsinfo.SubQuesSeq = tempArray[1];
                                        decimal result;
                                        if (row1.GetCell(qsid) != null)
                                        {
                                            if (decimal.TryParse(row1.GetCell(qsid).NumericCellValue.ToString(), out result))
                                            {
                                                qsinfo.Score = result;
                                            }
                                        }
                                    }
                                    catch (Exception e) { }
                                    // The entry is added even when no score was read, so each data
                                    // row contributes one entry per cell position up to its
                                    // LastCellNum.
                                    scoreinfo.QsList.Add(qsinfo);
                                }

                                list.Add(scoreinfo);
                            }
                            int result2 = 0;
                            ExamBLL.Instance.ImportExamstuQuestionScore(list, out result2, out num);
                            HttpRuntime.Cache[cacheid + "-state"] = @"['done', '成功导入" + result2 + "条记录']";
                        }
                        else
                        {
                            throw new ArgumentException("参数异常");
                        }
                        return;
                    }
                    HttpRuntime.Cache[cacheid + "-state"] = @"['error', '扩展名只允许为xls的excel文件']";
                    return;
                }
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入文件不能为空']";
                return;

            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
            }
        }

        /// <summary>
        /// Imports one subject's scores keyed by exam number instead of student code. It loads the
        /// exam's examinees with an empty class argument. For each sheet row it finds the examinee
        /// whose Examnum equals cell 0 and copies that student's code, name and class into the
        /// ScoreInfo. Rows with unknown numbers are skipped without a message. The count reported
        /// is what ImportExamstuScore returns in result2.
        /// </summary>
        private void ImportScoreByExamineeNumber(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] alloption = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloption[0]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                HttpFileCollection uploadFiles = context.Request.Files;
                StringBuilder sbHTML = new StringBuilder("[");
                Thread.Sleep(500);
                if (uploadFiles.Count > 0)
                {

                    HttpPostedFile file = uploadFiles[0];
                    if (file.ContentLength > 0 && System.IO.Path.GetExtension(file.FileName) == ".xls")
                    {
                        hssfworkbook = new HSSFWorkbook(file.InputStream);
                        ISheet sheet = hssfworkbook.GetSheetAt(0);
                        int num = 0;
                        IList<ExamstuInfo> listAll = new List<ExamstuInfo>();
                        IList<ExamstuInfo> listAbsent = new List<ExamstuInfo>();
                        // listAll is the lookup pool for the rows below; listAbsent and num are
                        // filled but not consulted afterwards.
                        ExamBLL.Instance.GetStudentsByExid(exid, "", ref listAll, ref listAbsent, out num);
                        IList<ScoreInfo> list = new List<ScoreInfo>();

                        System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                        int i = 0;
                        while (rows.MoveNext())
                        {
                            // Two header rows are skipped, matching the title and column-name rows
                            // of CreateScoreByExamineeNumberTemplate.
                            if (i <= 1)
                            {
                                i++;
                                continue;
                            }
                            HSSFRow row1 = (HSSFRow)rows.Current;
                            ScoreInfo scoreinfo = new ScoreInfo();
                            bool notFound = true;
                            // This is a linear search per row, so n rows against m examinees cost
                            // up to n·m comparisons, shrinking as matches are removed.
                            for (int j = 0; j < listAll.Count; j++)
                            {
                                ExamstuInfo exam = listAll[j];
                                // Cell 0 is read with StringCellValue inside the search, so it has
                                // to be a text cell.
                                if (exam.Examnum == row1.GetCell(0).StringCellValue)
                                {
                                    scoreinfo.Stuinfo.Stcode = exam.Stuinfo.Stcode;
                                    scoreinfo.Stuinfo.Stname = exam.Stuinfo.Stname;
                                    scoreinfo.Clinfo.Clid = exam.Stuinfo.Clinfo.Clid;
                                    notFound = false;
                                    // The matched examinee is removed, so a second row with the
                                    // same exam number finds no match and is dropped; the first
                                    // occurrence wins.
                                    listAll.RemoveAt(j);
                                    j--;
                                    break;
                                }
                            }
                            if (!notFound)
                            {
                                decimal result;
                                if (row1.GetCell(1) != null)
                                {
                                    
                                    if (decimal.TryParse(row1.GetCell(1).NumericCellValue.ToString(), out result))
                                    {
                                        scoreinfo.Score = result;
                                        scoreinfo.IsAbsent = (int)AbsenceEnum.no;
                                    }
                                }
                                // Uses the same precedence as ImportScore: the absence flag is
                                // applied after the score, and the yes entry clears any score.
                                if (row1.GetCell(2) != null && row1.GetCell(2).StringCellValue == "否") scoreinfo.IsAbsent = (int)AbsenceEnum.no;
                                if (row1.GetCell(2) != null && row1.GetCell(2).StringCellValue == "是")
                                {
                                    scoreinfo.Score = null;
                                    scoreinfo.IsAbsent = (int)AbsenceEnum.yes;
                                }
                                scoreinfo.Examinfo.Exid = exid;
                                // The class id was taken from the matched examinee; exam and
                                // subject come from the form.
                                scoreinfo.Subinfo.Subid = subid;

                                list.Add(scoreinfo);
                            }
                        }
                        int result2 = 0;
                        ExamBLL.Instance.ImportExamstuScore(list, out result2, out num);
                        HttpRuntime.Cache[cacheid + "-state"] = @"['done', '成功导入" + result2 + "条记录']";

                        return;
                    }
                    HttpRuntime.Cache[cacheid + "-state"] = @"['error', '扩展名只允许为xls的excel文件']";
                    return;
                }
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入文件不能为空']";
                return;

            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
            }
        }

        /// <summary>
        /// Fetches one class's score table for an exam and subject and keeps only the columns named
        /// in the comma-separated kpi field. The table then goes to NPOIHelper.ExportByWeb with a
        /// title, file name and sheet name. This method sets no response headers of its own.
        /// </summary>
        private void ExportClassScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string exname = context.Request.Form["exname"];
            string clname = context.Request.Form["clname"];
            string subname = context.Request.Form["subname"];
            string filename = context.Request.Form["filename"];
            try
            {
                string[] alloptions = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloptions[0]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);

                // kpi is read through Request's combined collection rather than Form, so a
                // query-string value is also found. Empty entries are dropped, so "a,,b," gives
                // {"a","b"}.
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                DataTable dt = ExamBLL.Instance.GetClassScoreTableByEcsid(exid, clid, subid);
                // Removing a column shifts later ones left, hence i--. With columns [A,B,C] and
                // kpi "B", A goes at i=0, i returns to 0, B is kept, and C is removed the same
                // way. Export order is the table's column order, not the kpi order.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    if (!strArr.Contains(dc.ColumnName))
                    {
                        dt.Columns.Remove(dc);
                        i--;
                    }
                }
                Thread.Sleep(500);
                // A blank filename gives exam-class-subject.xls; otherwise the posted name plus
                // .xls is used.
                string fileName = string.IsNullOrWhiteSpace(filename) ? exname+"-"+clname+"-"+subname+".xls" : filename + ".xls";

                string reportTitle = exname + "-" + clname + "-" + subname;

                ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, fileName, subname);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Grade-wide counterpart of ExportClassScoreReport. It applies the same kpi column filter
        /// and the same NPOIHelper call, with the table from GetGradeScoreTableByEsid and no class
        /// in the request or in the names.
        /// </summary>
        private void ExportGradeScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string exname = context.Request.Form["exname"];
            string subname = context.Request.Form["subname"];
            string filename = context.Request.Form["filename"];
            try
            {
                string[] alloptions = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloptions[0]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                DataTable dt = ExamBLL.Instance.GetGradeScoreTableByEsid(exid, subid);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    if (!strArr.Contains(dc.ColumnName))
                    {
                        dt.Columns.Remove(dc);
                        i--;
                    }
                }
                Thread.Sleep(500);
                string fileName = string.IsNullOrWhiteSpace(filename) ? exname + "-" + subname + ".xls" : filename + ".xls";
                string reportTitle = exname + "-" + subname;
                ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, fileName, subname);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Like ExportClassScoreReport, but for a composite subject identified by name. subname
        /// goes to GetClassCompositescoreTableByEcsid in place of a subject id and also serves as
        /// the sheet name.
        /// </summary>
        private void ExportClassCompositeScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string exname = context.Request.Form["exname"];
            string clname = context.Request.Form["clname"];
            string subname = context.Request.Form["subname"];
            string filename = context.Request.Form["filename"];
            try
            {
                string[] alloptions = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloptions[0]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // No subid is parsed in this method; the composite subject is selected only by the
                // posted name.
                DataTable dt = ExamBLL.Instance.GetClassCompositescoreTableByEcsid(exid, clid, subname);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    if (!strArr.Contains(dc.ColumnName))
                    {
                        dt.Columns.Remove(dc);
                        i--;
                    }
                }
                Thread.Sleep(500);
                string fileName = string.IsNullOrWhiteSpace(filename) ? exname + "-" + clname + "-" + subname + ".xls" : filename + ".xls";
                string reportTitle = exname + "-" + clname + "-" + subname;
                ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, fileName, subname);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Grade-wide composite version: the exam id plus the composite subject name, with no
        /// class. Filtering and export work as in the other score reports.
        /// </summary>
        private void ExportGradeCompositeScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string exname = context.Request.Form["exname"];
            string subname = context.Request.Form["subname"];
            string filename = context.Request.Form["filename"];
            try
            {
                string[] alloptions = context.Request.Form["exid"].Split('|');
                Guid exid = Guid.Parse(alloptions[0]);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                DataTable dt = ExamBLL.Instance.GetGradeCompositescoreTableByEsid(exid, subname);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    if (!strArr.Contains(dc.ColumnName))
                    {
                        dt.Columns.Remove(dc);
                        i--;
                    }
                }
                Thread.Sleep(500);
                string fileName = string.IsNullOrWhiteSpace(filename) ? exname + "-" + subname + ".xls" : filename + ".xls";
                string reportTitle = exname + "-" + subname;
                ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, fileName, subname);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }
        
        /// <summary>
        /// Merges several per-subject score tables into one wide table for the selected classes and
        /// subjects. GetComplexscoreTableByEcsid returns a DataSet whose tables have to share row
        /// order. Basic columns come from the first table, subject columns from each table, and
        /// composite-indicator columns from the last table. Each merged column gets a unique
        /// internal name, with its display name in ExtendedProperties["ColumnName"]. The merged
        /// table, the DataSet and the kpi groupings then go to NPOIHelper.ExportByWeb2.
        /// </summary>
        private void ExportComplexScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string filename = context.Request.Form["filename"];
            try
            {
                // basickpi and compositekpi list candidate column names. Only those also present
                // in kpi end up in masterkpiArr and compkpiArr below.
                string[] basickpi = context.Request.Form["basickpi"].Split(',');
                string[] clids = context.Request.Form["clids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] subids = context.Request.Form["subids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] strKpiArr = context.Request.Form["kpi"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] compositeKpis = context.Request.Form["compositekpi"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] subnames = context.Request.Form["subids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                DataSet ds;
                // Here exid is parsed whole, without the '|' split the single-table reports apply.
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid[] clidArr = new Guid[clids.Length];
                Guid[] subidArr = new Guid[subids.Length];
                for (int i = 0; i < clids.Length; i++)
                {
                    clidArr[i] = Guid.Parse(clids[i]);
                }
                for (int j = 0; j < subids.Length; j++)
                {
                    subidArr[j] = Guid.Parse(subids[j]);
                }

                ds = ExamBLL.Instance.GetComplexscoreTableByEcsid(exid, clidArr, subidArr);
                //自定义变量报表
                if (ds != null && ds.Tables.Count > 0)
                {
                    // Applies the same kpi column filter as the single reports, in place, to every
                    // table.
                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.Copy();
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            if (!strKpiArr.Contains(dt.Columns[i].ColumnName))
                            {
                                dt.Columns.Remove(dt.Columns[i]);
                                i--;
                            }
                        }
                    }
                }
                List<string> masterkpiArr = new List<string>();
                List<string> compkpiArr = new List<string>();
                // Order follows basickpi, not kpi: basickpi "A,B,C" with kpi "B,A" gives [A, B].
                for (int k = 0; k < basickpi.Length; k++)
                {
                    if (strKpiArr.Contains(basickpi[k]))
                    {
                        masterkpiArr.Add(basickpi[k]);
                    }
                }
                for (int l = 0; l < compositeKpis.Length; l++)
                {
                    if (strKpiArr.Contains(compositeKpis[l]))
                    {
                        compkpiArr.Add(compositeKpis[l]);
                    }
                }
                DataTable dtAllScore;
                try
                {

                    // In the merged table, column names are made unique by appending the table
                    // index m and the column index i, so "总分" from table 2, column 4 becomes
                    // "总分24". Without this, the same indicator from two subjects would collide in
                    // Columns.Add.
                    dtAllScore = new DataTable("综合成绩报表");
                    //增加班级考试成绩表的字段
                    for (int m = 0; m < ds.Tables.Count; m++)
                    {
                        DataTable dtTemp = ds.Tables[m];

                        // Branch order matters. With a single table, m == 0 is taken first and
                        // every column is kept. With two tables the middle branch never applies (m
                        // <= 0 fails for m = 1), so table 1 is handled as the last table.
                        if (m == 0)
                        {
                            for (int i = 0; i < dtTemp.Columns.Count; i++)
                            {
                                if (ds.Tables.Count == 1)
                                {
                                    dtAllScore.Columns.Add(dtTemp.Columns[i].ColumnName + m + i, dtTemp.Columns[i].DataType);
                                    dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtTemp.Columns[i].ColumnName;
                                }
                                else
                                {
                                    // With more than one table, composite columns are left to the
                                    // last table so they appear once, at the end.
                                    if (!compkpiArr.Contains(dtTemp.Columns[i].ColumnName))
                                    {
                                        dtAllScore.Columns.Add(dtTemp.Columns[i].ColumnName + m + i, dtTemp.Columns[i].DataType);
                                        dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtTemp.Columns[i].ColumnName;
                                    }
                                }

                            }
                        }

                        else if (m <= ds.Tables.Count - 2)
                        {
                            for (int i = 0; i < dtTemp.Columns.Count; i++)
                            {
                                // Middle tables contribute only their subject-specific columns;
                                // basic and composite columns are skipped here.
                                if (!masterkpiArr.Contains(dtTemp.Columns[i].ColumnName) && !compkpiArr.Contains(dtTemp.Columns[i].ColumnName))
                                {
                                    dtAllScore.Columns.Add(dtTemp.Columns[i].ColumnName + m + i, dtTemp.Columns[i].DataType);
                                    dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtTemp.Columns[i].ColumnName;
                                }
                            }
                        }


                        else if (m == ds.Tables.Count - 1)
                        {
                            // The loop starts at masterkpiArr.Count, which presumes the basic
                            // columns occupy the leading positions of the last table.
                            for (int i = masterkpiArr.Count; i < dtTemp.Columns.Count; i++)
                            {
                                if (!masterkpiArr.Contains(dtTemp.Columns[i].ColumnName))
                                {
                                    dtAllScore.Columns.Add(dtTemp.Columns[i].ColumnName + m + i, dtTemp.Columns[i].DataType);
                                    dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtTemp.Columns[i].ColumnName;
                                }
                            }
                        }
                    }
                    //增加班级考试成绩数据
                    if (ds.Tables.Count > 0)
                    {
                        // Rows are combined by position: row k of every table feeds merged row k.
                        // The tables therefore have to list students in the same order, and the
                        // first table's row count decides how many rows result.
                        for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                        {
                            DataRow drNew = dtAllScore.NewRow();
                            // j is the write cursor into drNew. Values are placed in sequence, so
                            // the columns picked in this pass have to line up one to one with
                            // those added in the column pass above.
                            int j = 0;
                            for (int m = 0; m < ds.Tables.Count; m++)
                            {
                                DataTable dtTemp = ds.Tables[m];

                                if (m == 0)
                                {
                                    for (int i = 0; i < dtTemp.Columns.Count; i++)
                                    {
                                        if (ds.Tables.Count == 1)
                                        {
                                            drNew[j++] = dtTemp.Rows[k][i];
                                        }
                                        else
                                        {
                                            if (!compkpiArr.Contains(dtTemp.Columns[i].ColumnName))
                                            {
                                                drNew[j++] = dtTemp.Rows[k][i];
                                            }
                                        }

                                    }
                                }

                                else if (m <= ds.Tables.Count - 2)
                                {
                                    for (int i = masterkpiArr.Count; i < dtTemp.Columns.Count; i++)
                                    {
                                        if (!masterkpiArr.Contains(dtTemp.Columns[i].ColumnName) && !compkpiArr.Contains(dtTemp.Columns[i].ColumnName))
                                        {
                                            drNew[j++] = dtTemp.Rows[k][i];
                                        }
                                    }
                                }


                                else if (m == ds.Tables.Count - 1)
                                {
                                    for (int i = masterkpiArr.Count; i < dtTemp.Columns.Count; i++)
                                    {
                                        if (!masterkpiArr.Contains(dtTemp.Columns[i].ColumnName))
                                        {
                                            drNew[j++] = dtTemp.Rows[k][i];
                                        }
                                    }
                                }
                            }

                            dtAllScore.Rows.Add(drNew);
                        }
                    }
                    Thread.Sleep(500);
                    string fileName = string.IsNullOrWhiteSpace(filename) ? "综合报表.xls" : filename + ".xls";

                    string reportTitle = "自定义综合成绩报表";
                    string sheetName = "综合成绩报表";
                    //排除公差项
                    if (ds != null && ds.Tables.Count > 0)
                    {
                        // Composite columns are then dropped from ds itself, using the full
                        // compositeKpis list rather than only the selected ones, so ds keeps just
                        // basic and subject columns for ExportByWeb2.
                        foreach (DataTable dt in ds.Tables)
                        {
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                if (compositeKpis.Contains(dt.Columns[i].ColumnName))
                                {
                                    dt.Columns.Remove(dt.Columns[i]);
                                    i--;
                                }
                            }
                        }
                    }
                    // dtAllScore carries the data; ds, subidArr and the three kpi lists are passed
                    // alongside it.
                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb2(dtAllScore, ds, reportTitle, fileName, sheetName, subidArr, masterkpiArr, strKpiArr, compkpiArr);
                    //Cache中设置状态
                    HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
                }
                catch (Exception er2)
                {
                    // This inner catch covers the merge and the export, while the outer one covers
                    // parsing and fetching; both record the same error state.
                    context.Response.ClearHeaders();
                    context.Response.ClearContent();
                    context.Response.Clear();
                    HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
                }
            }
            catch (Exception err1)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }
        
        /// <summary>
        /// Builds a class-comparison table for one exam and subject, one row per class from
        /// GetExamSubjectAnalysisTableByEcsid. It adds count and ratio columns from the companion
        /// DataSet ds, whose tables are each tagged with a class id in ExtendedProperties["clid"].
        /// Only kpi-selected columns are kept, and clid survives until the join is done.
        /// </summary>
        private void ExportExamSubjectAnalysisScoreReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] sids = context.Request.Form["clids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid[] clidArr = new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++) clidArr[i] = Guid.Parse(sids[i]);
                // The class ids are copied into an array one element longer and the final slot is
                // filled, so ExamBLL receives one more entry than the form listed.
                Guid[] tmp = new Guid[clidArr.Length + 1];
                for (int i = 0; i < clidArr.Length; i++) tmp[i] = clidArr[i];
                tmp[clidArr.Length] = Guid.Empty;
                clidArr = tmp;
                DataSet ds = new DataSet();
                DataTable dt = ExamBLL.Instance.GetExamSubjectAnalysisTableByEcsid(ayid,exid,clidArr, subid, ref ds);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    // clid survives the filter even when not requested, because the join below
                    // needs it.
                    if (!strArr.Contains(dc.ColumnName) && dc.ColumnName != "clid")
                    {
                        dt.Columns.Remove(dc);
                        i--;
                    }
                }
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        foreach (DataTable dtTemp in ds.Tables)
                        {
                            // Tables are matched to rows by comparing clid as strings. In each
                            // matching table, every row adds columns named after its inname value,
                            // only if kpi asks for them: inname "X" gives "X人数" (count, int) and
                            // "X比例" (ratio, decimal).
                            if (Convert.ToString(dtTemp.ExtendedProperties["clid"]) == Convert.ToString(dr["clid"]))
                            {
                                foreach (DataRow drTemp in dtTemp.Rows)
                                {
                                    if (strArr.Contains(Convert.ToString(drTemp["inname"]) + "人数"))
                                    {
                                        // A column is created the first time any class needs it,
                                        // and classes without that inname keep DBNull in it.
                                        // Column order follows first appearance.
                                        if (!dt.Columns.Contains(drTemp["inname"] + "人数")) dt.Columns.Add(drTemp["inname"] + "人数", typeof(int));
                                        dr[drTemp["inname"] + "人数"] = drTemp["num"];
                                    }

                                    if (strArr.Contains(Convert.ToString(drTemp["inname"]) + "比例"))
                                    {
                                        if (!dt.Columns.Contains(drTemp["inname"] + "比例")) dt.Columns.Add(drTemp["inname"] + "比例", typeof(decimal));
                                        dr[drTemp["inname"] + "比例"] = drTemp["percentage"];
                                    }
                                }
                            }
                        }
                    }
                }
                // Having served the join, clid is dropped before export; the filter above keeps it
                // present up to this point.
                dt.Columns.Remove("clid");
                string reportTitle = exname + "-" + subname + "-班级对比分析";
                filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;
                ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, filename + ".xls", subname);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Composite-subject version of ExportExamSubjectAnalysisScoreReport. The subject is given
        /// by name and the rows come from GetExamCompositesubAnalysisTableByEcsid; the clid join
        /// and the inname columns work the same way.
        /// </summary>
        private void ExportExamCompositeSubjectAnalysisScoreReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] sids = context.Request.Form["clids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid[] clidArr = new Guid[sids.Length];
                for (int i = 0; i < sids.Length; i++) clidArr[i] = Guid.Parse(sids[i]);
                Guid[] tmp = new Guid[clidArr.Length + 1];
                for (int i = 0; i < clidArr.Length; i++) tmp[i] = clidArr[i];
                tmp[clidArr.Length] = Guid.Empty;
                clidArr = tmp;
                DataSet ds = new DataSet();
                DataTable dt = ExamBLL.Instance.GetExamCompositesubAnalysisTableByEcsid(ayid,exid, clidArr, subname, ref ds);
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    if (!strArr.Contains(dc.ColumnName) && dc.ColumnName != "clid")
                    {
                        dt.Columns.Remove(dc);
                        i--;
                    }
                }
                if (ds.Tables.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        foreach (DataTable dtTemp in ds.Tables)
                        {
                            if (Convert.ToString(dtTemp.ExtendedProperties["clid"]) == Convert.ToString(dr["clid"]))
                            {
                                foreach (DataRow drTemp in dtTemp.Rows)
                                {
                                    if (strArr.Contains(Convert.ToString(drTemp["inname"]) + "人数"))
                                    {
                                        if (!dt.Columns.Contains(drTemp["inname"] + "人数")) dt.Columns.Add(drTemp["inname"] + "人数", typeof(int));
                                        dr[drTemp["inname"] + "人数"] = drTemp["num"];
                                    }

                                    if (strArr.Contains(Convert.ToString(drTemp["inname"]) + "比例"))
                                    {
                                        if (!dt.Columns.Contains(drTemp["inname"] + "比例")) dt.Columns.Add(drTemp["inname"] + "比例", typeof(decimal));
                                        dr[drTemp["inname"] + "比例"] = drTemp["percentage"];
                                    }
                                }
                            }
                        }
                    }
                }
                dt.Columns.Remove("clid");
                string reportTitle = exname + "-" + subname + "-班级对比分析";
                filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;
                ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, filename + ".xls", subname);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Compares chosen indicators for chosen students across several exams of one subject.
        /// GetStudentTrackingAnalysisTable fills ds with one table per exam, each tagged with
        /// exname and date and keyed by stid. The first table supplies the basic columns. Every
        /// other selected indicator becomes one column per exam, filled by looking the student up
        /// by stid in that exam's table. The merged table and the per-exam tables go to
        /// NPOIHelper.ExportByWeb3.
        /// </summary>
        private void ExportStudentTrackingAnalysisReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] studentIds = context.Request.Form["stids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] basicColumns = context.Request["basickpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                Guid[] exidArr = new Guid[exids.Length];
                Guid[] stidArr = new Guid[studentIds.Length];
                for (int i = 0; i < studentIds.Length; i++) stidArr[i] = Guid.Parse(studentIds[i]);
                for (int i = 0; i < exids.Length; i++) exidArr[i] = Guid.Parse(exids[i]);
                DataSet ds = new DataSet();
                ExamBLL.Instance.GetStudentTrackingAnalysisTable(exidArr, stidArr, subid, ref ds);
                // Applies the kpi filter to every exam table, keeping stid for the lookups below.
                foreach (DataTable dt in ds.Tables)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        DataColumn dc = dt.Columns[i];
                        if (!strArr.Contains(dc.ColumnName) && dc.ColumnName != "stid")
                        {
                            dt.Columns.Remove(dc);
                            i--;
                        }
                    }
                }
                //自定义变量报表
                List<string> basicKpiArr = new List<string>();

                for (int l = 0; l < basicColumns.Length; l++)
                {
                    if (strArr.Contains(basicColumns[l]))
                    {
                        basicKpiArr.Add(basicColumns[l]);
                    }
                }
                DataTable dtAllScore;
                // With no tables the export block is skipped, and control goes on to the done
                // state.
                if (ds.Tables.Count > 0)
                {
                    // Copy keeps the row order, so row i of dtAllScore stays the same student as
                    // row i of ds.Tables[0]. The lookups below rely on that, since the next loop
                    // drops stid from dtAllScore unless basickpi names it.
                    dtAllScore = ds.Tables[0].Copy();

                    #region 增加列
                    //[遍历固定列]
                    for (int i = 0; i < dtAllScore.Columns.Count; i++)
                    {
                        DataColumn dc = dtAllScore.Columns[i];
                        // Sets the display name before the removal check, so every kept column has
                        // one.
                        dc.ExtendedProperties["ColumnName"] = dc.ColumnName;
                        if (!basicColumns.Contains(dc.ColumnName))
                        {
                            dtAllScore.Columns.Remove(dc);
                            i--;
                        }
                    }
                    //[遍历动态列并增加列]
                    for (int i = 0; i < dtAllScore.Rows.Count; i++)
                    {
                        DataRow row = dtAllScore.Rows[i];
                        //[Kpi循环开始]
                        for (int j = 0; j < strArr.Length; j++)
                        {
                            // Only non-basic indicators get per-exam columns. Columns come
                            // indicator-major: all exams for the first indicator, then all exams
                            // for the next.
                            if (!basicColumns.Contains(strArr[j]))
                            {
                                //[DataTable循环]
                                foreach (DataTable dt in ds.Tables)
                                {
                                    //名称匹配Kpi
                                    foreach (DataColumn dcControl in dt.Columns)
                                    {
                                        if (dcControl.ColumnName == strArr[j] && !basicColumns.Contains(dcControl.ColumnName) && dcControl.ColumnName != "stid")
                                        {
                                            // The name is the indicator plus the exam name, so
                                            // indicator "K" in exam "E" gives "KE". The display
                                            // name is just the exam name, and Date carries the
                                            // exam date. Two exams with the same name share one
                                            // column, and the later table's value overwrites the
                                            // earlier one.
                                            if (!dtAllScore.Columns.Contains(dcControl.ColumnName + dt.ExtendedProperties["exname"]))
                                            {
                                                dtAllScore.Columns.Add(dcControl.ColumnName + dt.ExtendedProperties["exname"], dcControl.DataType);
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dt.ExtendedProperties["exname"];
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["Date"] = dt.ExtendedProperties["date"];
                                            }
                                            // Select filters the exam table by stid, and a student
                                            // missing from an exam leaves that cell DBNull. On a
                                            // hit Select runs twice, once to test and once to
                                            // read.
                                            if (dt.Select("stid='" + ds.Tables[0].Rows[i]["stid"] + "'").Length > 0)
                                            {
                                                row[dcControl.ColumnName + dt.ExtendedProperties["exname"]] = dt.Select("stid='" + ds.Tables[0].Rows[i]["stid"] + "'")[0][dcControl];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //[删除临时变量stid]
                    foreach (DataTable dt in ds.Tables)
                    {
                        // stid is dropped from each exam table only after all lookups are done, so
                        // the tables passed to the helper hold only indicator columns.
                        dt.Columns.Remove("stid");
                    }
                    //自定义变量报表列结束
                    #endregion

                    #region ExcelExport
                    string reportTitle = "自定义-" + subname + "-学生追踪分析";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;

                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb3(dtAllScore, ds, reportTitle, filename + ".xls", subname, exidArr, basicKpiArr, strArr);
                    #endregion
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Composite-subject version of the student tracking report. It uses the same merge by
        /// stid, with data from GetStudentCompositeTrackingAnalysisTable keyed by subject name.
        /// </summary>
        private void ExportStudentCompositeTrackingAnalysisReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] stids = context.Request.Form["stids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] basicColumns = context.Request["basickpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] exidArr = new Guid[exids.Length];
                Guid[] stidArr = new Guid[stids.Length];
                for (int i = 0; i < stids.Length; i++) stidArr[i] = Guid.Parse(stids[i]);
                for (int i = 0; i < exids.Length; i++) exidArr[i] = Guid.Parse(exids[i]);
                DataSet ds = new DataSet();
                ExamBLL.Instance.GetStudentCompositeTrackingAnalysisTable(exidArr, stidArr, subname, ref ds);
                foreach (DataTable dt in ds.Tables)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        DataColumn dc = dt.Columns[i];
                        if (!strArr.Contains(dc.ColumnName) && dc.ColumnName != "stid")
                        {
                            dt.Columns.Remove(dc);
                            i--;
                        }
                    }
                }

                //自定义变量报表
                List<string> basicKpiArr = new List<string>();

                for (int l = 0; l < basicColumns.Length; l++)
                {
                    if (strArr.Contains(basicColumns[l]))
                    {
                        basicKpiArr.Add(basicColumns[l]);
                    }
                }




                DataTable dtAllScore;
                if (ds.Tables.Count > 0)
                {
                    dtAllScore = ds.Tables[0].Copy();

                    #region 增加列
                    //[遍历固定列]
                    for (int i = 0; i < dtAllScore.Columns.Count; i++)
                    {
                        DataColumn dc = dtAllScore.Columns[i];
                        dc.ExtendedProperties["ColumnName"] = dc.ColumnName;
                        if (!basicColumns.Contains(dc.ColumnName))
                        {
                            dtAllScore.Columns.Remove(dc);
                            i--;
                        }
                    }
                    //[遍历动态列并增加列]
                    for (int i = 0; i < dtAllScore.Rows.Count; i++)
                    {
                        DataRow row = dtAllScore.Rows[i];
                        //[Kpi循环开始]
                        for (int j = 0; j < strArr.Length; j++)
                        {

                            if (!basicColumns.Contains(strArr[j]))
                            {
                                //[DataTable循环]
                                foreach (DataTable dt in ds.Tables)
                                {
                                    //名称匹配Kpi
                                    foreach (DataColumn dcControl in dt.Columns)
                                    {
                                        if (dcControl.ColumnName == strArr[j] && !basicColumns.Contains(dcControl.ColumnName) && dcControl.ColumnName != "stid")
                                        {
                                            if (!dtAllScore.Columns.Contains(dcControl.ColumnName + dt.ExtendedProperties["exname"]))
                                            {
                                                dtAllScore.Columns.Add(dcControl.ColumnName + dt.ExtendedProperties["exname"], dcControl.DataType);
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dt.ExtendedProperties["exname"];
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["Date"] = dt.ExtendedProperties["date"];
                                            }
                                            if (dt.Select("stid='" + ds.Tables[0].Rows[i]["stid"] + "'").Length > 0)
                                            {
                                                row[dcControl.ColumnName + dt.ExtendedProperties["exname"]] = dt.Select("stid='" + ds.Tables[0].Rows[i]["stid"] + "'")[0][dcControl];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //[删除临时变量stid]
                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.Columns.Remove("stid");
                    }
                    //自定义变量报表列结束
                    #endregion

                    #region ExcelExport
                    string reportTitle = "自定义-" + subname + "-追踪分析";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;

                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb3(dtAllScore, ds, reportTitle, filename + ".xls", subname, exidArr, basicKpiArr, strArr);
                    #endregion
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Class-level tracking report. It performs the same per-exam merge as the student version,
        /// keyed by clid instead of stid, with ayid and the chosen class ids passed to
        /// GetClassTrackingAnalysisTable.
        /// </summary>
        private void ExportClassTrackingAnalysisReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                string[] cids = context.Request.Form["clids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] basicColumns = context.Request["basickpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] exidArr = new Guid[exids.Length];
                Guid[] cidArr = new Guid[cids.Length];
                for (int i = 0; i < cids.Length; i++) cidArr[i] = Guid.Parse(cids[i]);
                for (int i = 0; i < exids.Length; i++) exidArr[i] = Guid.Parse(exids[i]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                DataSet ds = new DataSet();
                ExamBLL.Instance.GetClassTrackingAnalysisTable(ayid, exidArr, cidArr, subid, ref ds);
                foreach (DataTable dt in ds.Tables)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        DataColumn dc = dt.Columns[i];
                        if (!strArr.Contains(dc.ColumnName) && dc.ColumnName != "clid")
                        {
                            dt.Columns.Remove(dc);
                            i--;
                        }
                    }
                }

                //自定义变量报表
                List<string> basicKpiArr = new List<string>();

                for (int l = 0; l < basicColumns.Length; l++)
                {
                    if (strArr.Contains(basicColumns[l]))
                    {
                        basicKpiArr.Add(basicColumns[l]);
                    }
                }




                DataTable dtAllScore;
                if (ds.Tables.Count > 0)
                {
                    dtAllScore = ds.Tables[0].Copy();

                    #region 增加列
                    //[遍历固定列]
                    for (int i = 0; i < dtAllScore.Columns.Count; i++)
                    {
                        DataColumn dc = dtAllScore.Columns[i];
                        dc.ExtendedProperties["ColumnName"] = dc.ColumnName;
                        if (!basicColumns.Contains(dc.ColumnName))
                        {
                            dtAllScore.Columns.Remove(dc);
                            i--;
                        }
                    }
                    //[遍历动态列并增加列]
                    for (int i = 0; i < dtAllScore.Rows.Count; i++)
                    {
                        DataRow row = dtAllScore.Rows[i];
                        //[Kpi循环开始]
                        for (int j = 0; j < strArr.Length; j++)
                        {
                            if (!basicColumns.Contains(strArr[j]))
                            {
                                //[DataTable循环]
                                foreach (DataTable dt in ds.Tables)
                                {
                                    //名称匹配Kpi
                                    foreach (DataColumn dcControl in dt.Columns)
                                    {
                                        if (dcControl.ColumnName == strArr[j] && !basicColumns.Contains(dcControl.ColumnName) && dcControl.ColumnName != "clid")
                                        {
                                            if (!dtAllScore.Columns.Contains(dcControl.ColumnName + dt.ExtendedProperties["exname"]))
                                            {
                                                dtAllScore.Columns.Add(dcControl.ColumnName + dt.ExtendedProperties["exname"], dcControl.DataType);
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dt.ExtendedProperties["exname"];
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["Date"] = dt.ExtendedProperties["date"];
                                            }
                                            // Looks up the class id of row i in the first table;
                                            // the filter above kept clid for this.
                                            if (dt.Select("clid='" + ds.Tables[0].Rows[i]["clid"] + "'").Length > 0)
                                            {
                                                row[dcControl.ColumnName + dt.ExtendedProperties["exname"]] = dt.Select("clid='" + ds.Tables[0].Rows[i]["clid"] + "'")[0][dcControl];
                                            }
                                        }
                                    }

                                }
                            }
                        }                        
                    }
                    //[删除临时变量clid]
                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.Columns.Remove("clid");
                    }
                    //自定义变量报表列结束
                    #endregion

                    #region ExcelExport
                    string reportTitle = "自定义-" + subname + "-班级追踪分析";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;

                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb3(dtAllScore, ds, reportTitle, filename + ".xls", subname, exidArr, basicKpiArr, strArr);
                    #endregion
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Composite-subject version of the class tracking report, keyed by clid, with the subject
        /// given by name to GetClassCompositeTrackingAnalysisTable.
        /// </summary>
        private void ExportClassCompositeTrackingAnalysisReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                string[] cids = context.Request.Form["clids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                string[] exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] basicColumns = context.Request["basickpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] exidArr = new Guid[exids.Length];
                Guid[] cidArr = new Guid[cids.Length];
                for (int i = 0; i < cids.Length; i++) cidArr[i] = Guid.Parse(cids[i]);
                for (int i = 0; i < exids.Length; i++) exidArr[i] = Guid.Parse(exids[i]);
                DataSet ds = new DataSet();
                ExamBLL.Instance.GetClassCompositeTrackingAnalysisTable(ayid, exidArr, cidArr, subname, ref ds);
                foreach (DataTable dt in ds.Tables)
                {
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        DataColumn dc = dt.Columns[i];
                        if (!strArr.Contains(dc.ColumnName) && dc.ColumnName != "clid")
                        {
                            dt.Columns.Remove(dc);
                            i--;
                        }
                    }
                }

                //自定义变量报表
                List<string> basicKpiArr = new List<string>();

                for (int l = 0; l < basicColumns.Length; l++)
                {
                    if (strArr.Contains(basicColumns[l]))
                    {
                        basicKpiArr.Add(basicColumns[l]);
                    }
                }




                DataTable dtAllScore;
                if (ds.Tables.Count > 0)
                {
                    dtAllScore = ds.Tables[0].Copy();

                    #region 增加列
                    //[遍历固定列]
                    for (int i = 0; i < dtAllScore.Columns.Count; i++)
                    {
                        DataColumn dc = dtAllScore.Columns[i];
                        dc.ExtendedProperties["ColumnName"] = dc.ColumnName;
                        if (!basicColumns.Contains(dc.ColumnName))
                        {
                            dtAllScore.Columns.Remove(dc);
                            i--;
                        }
                    }
                    //[遍历动态列并增加列]
                    for (int i = 0; i < dtAllScore.Rows.Count; i++)
                    {
                        DataRow row = dtAllScore.Rows[i];
                        //[Kpi循环开始]
                        for (int j = 0; j < strArr.Length; j++)
                        {

                            if (!basicColumns.Contains(strArr[j]))
                            {
                                //[DataTable循环]
                                foreach (DataTable dt in ds.Tables)
                                {
                                    //名称匹配Kpi
                                    foreach (DataColumn dcControl in dt.Columns)
                                    {
                                        if (dcControl.ColumnName == strArr[j] && !basicColumns.Contains(dcControl.ColumnName) && dcControl.ColumnName != "clid")
                                        {
                                            if (!dtAllScore.Columns.Contains(dcControl.ColumnName + dt.ExtendedProperties["exname"]))
                                            {
                                                dtAllScore.Columns.Add(dcControl.ColumnName + dt.ExtendedProperties["exname"], dcControl.DataType);
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dt.ExtendedProperties["exname"];
                                                dtAllScore.Columns[dtAllScore.Columns.Count - 1].ExtendedProperties["Date"] = dt.ExtendedProperties["date"];
                                            }
                                            if (dt.Select("clid='" + ds.Tables[0].Rows[i]["clid"] + "'").Length > 0)
                                            {
                                                row[dcControl.ColumnName + dt.ExtendedProperties["exname"]] = dt.Select("clid='" + ds.Tables[0].Rows[i]["clid"] + "'")[0][dcControl];
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //[删除临时变量clid]
                    foreach (DataTable dt in ds.Tables)
                    {
                        dt.Columns.Remove("clid");
                    }
                    //自定义变量报表列结束
                    #endregion

                    #region ExcelExport
                    string reportTitle = "自定义-" + subname + "-班级追踪分析";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;

                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb3(dtAllScore, ds, reportTitle, filename + ".xls", subname, exidArr, basicKpiArr, strArr);
                    #endregion
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Exports students' rank and percentile changes between a reference exam and a current
        /// exam for one subject. ExamBLL fills dt, which is filtered by analysisdim and threshold.
        /// Reference and current columns are tagged in ExtendedProperties["Date"] with their exam
        /// date, helper columns are dropped, and the result goes to ExportByWeb3 with an empty
        /// DataSet. If dt stays null, nothing is exported and no cache state is written.
        /// </summary>
        private void ExportStudentRankAndPercentileChangeAnalysisReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] studentIds = context.Request.Form["stids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Guid refexid = Guid.Parse(context.Request.Form["refexid"]);
                Guid curexid = Guid.Parse(context.Request.Form["curexid"]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                string analysisdim = context.Request.Form["analysisdim"];
                Guid[] stidArr = new Guid[studentIds.Length];
                for (int i = 0; i < studentIds.Length; i++) stidArr[i] = Guid.Parse(studentIds[i]);

                string[] strArr_progress_rank = new string[]{"进步名次","进步量"};
                string[] strArr_back_rank = new string[] { "退步名次", "退步量" };
                string[] strArr_progress_percentile = new string[]{"进步名次","进步量"};
                string[] strArr_back_percentile = new string[] { "退步名次", "退步量" };
                string[] strArr_ref = new string[] { "参照班名次", "参照校名次", "参照班百分等级", "参照年级百分等级" };
                string[] strArr_cur = new string[] { "当前班名次", "当前校名次", "当前班百分等级", "当前年级百分等级" };
                string[] strArr_filter = new string[]{"stid","参照考试","当前考试"};
                string[] strArr_con = new string[] { "班级", "学号", "姓名" };
                string[] strArr_kpi = new string[]{"班级","学号","姓名","班级名次","年级名次","班百分等级","年级百分等级"};
                StringBuilder sb = new StringBuilder("[");
                DataTable dt = null;
                ExamBLL.Instance.GetExamSubjectStudentRankAndPercentileChangeAnalysisTable(refexid,curexid,stidArr,subid, ref dt);
                if (dt != null)
                {
                    string refname = Convert.ToString(dt.ExtendedProperties["refexname"]);
                    string curname = Convert.ToString(dt.ExtendedProperties["curexname"]);
                    int threshold = 0;
                    // A missing or non-numeric threshold becomes 0, because TryParse writes 0 on
                    // failure.
                    int.TryParse(context.Request.Form["threshold"], out threshold);
                    // Progress dimensions keep rows whose change is at least threshold; back
                    // dimensions keep rows at or below -threshold. With threshold 5,
                    // classrankprogress keeps 班进步名次 values of 5 or more, while classrankback keeps
                    // -5 or lower, so -7 stays and -3 goes. Every named dimension also removes
                    // rows with DBNull in its column, and an unrecognised analysisdim removes
                    // nothing.
                    if ("classrankprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["班进步名次"]) || Convert.ToInt32(dr["班进步名次"]) < threshold)
                            {
                                // Removing row i shifts the rest up, hence i--, the same pattern
                                // as the column filters.
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("graderankprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步名次"]) || Convert.ToInt32(dr["校进步名次"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("classrankback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            // The threshold is negated here. At threshold 0 a change of 0 is kept
                            // by both the progress and the back dimensions.
                            if (Convert.DBNull.Equals(dr["班进步名次"]) || Convert.ToInt32(dr["班进步名次"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("graderankback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步名次"]) || Convert.ToInt32(dr["校进步名次"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("classpercentileprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            // The percentile dimensions test the 进步量 columns through
                            // Convert.ToInt32. If those columns hold decimals, they are rounded to
                            // the nearest even integer (2.5 → 2) before the comparison.
                            if (Convert.DBNull.Equals(dr["班进步量"]) || Convert.ToInt32(dr["班进步量"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("gradepercentileprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步量"]) || Convert.ToInt32(dr["校进步量"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("classpercentileback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["班进步量"]) || Convert.ToInt32(dr["班进步量"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("gradepercentileback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步量"]) || Convert.ToInt32(dr["校进步量"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }

                    // All three entries of strArr_con appear in strArr_kpi, so listCon ends up
                    // holding those three names in order.
                    List<string> listCon = new List<string>();
                    for (int i = 0; i < strArr_con.Length; i++)
                    {
                        if (strArr_kpi.Contains(strArr_con[i]))
                        {
                            listCon.Add(strArr_con[i]);
                        }
                    }
                    // Each column's Date starts out as its own name; the loop below overwrites it
                    // only for reference and current columns.
                    foreach(DataColumn dc in dt.Columns)
                    {
                        dc.ExtendedProperties["Date"] = dc.ColumnName;
                    }
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Reference columns get the reference exam's start date as eight-digit
                        // yyyyMMdd text, and current columns the current exam's. Each matching
                        // column triggers its own GetExamById lookup, and a failed lookup leaves
                        // the name in place.
                        if (strArr_ref.Contains(Convert.ToString(dt.Columns[i].ExtendedProperties["Date"])))
                        {
                            ExamInfo exInfo = new ExamInfo();
                            if (ExamBLL.Instance.GetExamById(refexid, ref exInfo))
                            {
                                dt.Columns[i].ExtendedProperties["Date"] = Convert.ToDateTime(exInfo.Exsdate).ToString("yyyyMMdd");
                            }
                        }
                        if (strArr_cur.Contains(Convert.ToString(dt.Columns[i].ExtendedProperties["Date"])))
                        {
                            ExamInfo exInfo = new ExamInfo();
                            if (ExamBLL.Instance.GetExamById(curexid, ref exInfo))
                            {
                                dt.Columns[i].ExtendedProperties["Date"] = Convert.ToDateTime(exInfo.Exsdate).ToString("yyyyMMdd");
                            }
                        }
                        // stid and the two exam-name columns are removed; RemoveAt plus i-- keeps
                        // the loop on the column that shifted into position i.
                        if (strArr_filter.Contains(dt.Columns[i].ColumnName))
                        {
                            dt.Columns.RemoveAt(i);
                            i--;
                        }
                    }

                    Guid[] exidArr = new Guid[3];
                    string reportTitle = "自定义-" + subname + "-学生进退步分析";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;
                    // An empty DataSet stands where the per-exam tables go in the tracking
                    // reports, and the fixed strArr_kpi list is passed as the chosen indicators.
                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb3(dt, new DataSet(), reportTitle, filename + ".xls", subname, exidArr, listCon, strArr_kpi);
                    //Cache中设置状态
                    HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
                }
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Composite-subject twin of the rank-change export. Filtering, tagging and export are
        /// identical, with the table from
        /// GetExamCompositeSubjectStudentRankAndPercentileChangeAnalysisTable keyed by subject
        /// name.
        /// </summary>
        private void ExportStudentCompositeRankAndPercentileChangeAnalysisReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] studentIds = context.Request.Form["stids"].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                Guid refexid = Guid.Parse(context.Request.Form["refexid"]);
                Guid curexid = Guid.Parse(context.Request.Form["curexid"]);
                string analysisdim = context.Request.Form["analysisdim"];
                Guid[] stidArr = new Guid[studentIds.Length];
                for (int i = 0; i < studentIds.Length; i++) stidArr[i] = Guid.Parse(studentIds[i]);

                string[] strArr_progress_rank = new string[] { "进步名次", "进步量" };
                string[] strArr_back_rank = new string[] { "退步名次", "退步量" };
                string[] strArr_progress_percentile = new string[] { "进步名次", "进步量" };
                string[] strArr_back_percentile = new string[] { "退步名次", "退步量" };
                string[] strArr_ref = new string[] { "参照班名次", "参照校名次", "参照班百分等级", "参照年级百分等级" };
                string[] strArr_cur = new string[] { "当前班名次", "当前校名次", "当前班百分等级", "当前年级百分等级" };
                string[] strArr_filter = new string[] { "stid", "参照考试", "当前考试" };
                string[] strArr_con = new string[] { "班级", "学号", "姓名" };
                string[] strArr_kpi = new string[] { "班级", "学号", "姓名", "班级名次", "年级名次", "班百分等级", "年级百分等级" };
                StringBuilder sb = new StringBuilder("[");
                DataTable dt = null;
                ExamBLL.Instance.GetExamCompositeSubjectStudentRankAndPercentileChangeAnalysisTable(refexid, curexid, stidArr, subname, ref dt);
                if (dt != null)
                {
                    string refname = Convert.ToString(dt.ExtendedProperties["refexname"]);
                    string curname = Convert.ToString(dt.ExtendedProperties["curexname"]);
                    int threshold = 0;
                    int.TryParse(context.Request.Form["threshold"], out threshold);
                    if ("classrankprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["班进步名次"]) || Convert.ToInt32(dr["班进步名次"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("graderankprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步名次"]) || Convert.ToInt32(dr["校进步名次"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("classrankback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["班进步名次"]) || Convert.ToInt32(dr["班进步名次"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("graderankback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步名次"]) || Convert.ToInt32(dr["校进步名次"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("classpercentileprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["班进步量"]) || Convert.ToInt32(dr["班进步量"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("gradepercentileprogress".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步量"]) || Convert.ToInt32(dr["校进步量"]) < threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("classpercentileback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["班进步量"]) || Convert.ToInt32(dr["班进步量"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }
                    else if ("gradepercentileback".Equals(analysisdim))
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataRow dr = dt.Rows[i];
                            if (Convert.DBNull.Equals(dr["校进步量"]) || Convert.ToInt32(dr["校进步量"]) > -threshold)
                            {
                                dt.Rows.Remove(dr);
                                i--;
                            }
                        }
                    }

                    List<string> listCon = new List<string>();
                    for (int i = 0; i < strArr_con.Length; i++)
                    {
                        if (strArr_kpi.Contains(strArr_con[i]))
                        {
                            listCon.Add(strArr_con[i]);
                        }
                    }
                    foreach (DataColumn dc in dt.Columns)
                    {
                        dc.ExtendedProperties["Date"] = dc.ColumnName;
                    }
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (strArr_ref.Contains(Convert.ToString(dt.Columns[i].ExtendedProperties["Date"])))
                        {
                            ExamInfo exInfo = new ExamInfo();
                            if (ExamBLL.Instance.GetExamById(refexid, ref exInfo))
                            {
                                dt.Columns[i].ExtendedProperties["Date"] = Convert.ToDateTime(exInfo.Exsdate).ToString("yyyyMMdd");
                            }
                        }
                        if (strArr_cur.Contains(Convert.ToString(dt.Columns[i].ExtendedProperties["Date"])))
                        {
                            ExamInfo exInfo = new ExamInfo();
                            if (ExamBLL.Instance.GetExamById(curexid, ref exInfo))
                            {
                                dt.Columns[i].ExtendedProperties["Date"] = Convert.ToDateTime(exInfo.Exsdate).ToString("yyyyMMdd");
                            }
                        }
                        if (strArr_filter.Contains(dt.Columns[i].ColumnName))
                        {
                            dt.Columns.RemoveAt(i);
                            i--;
                        }
                    }

                    Guid[] exidArr = new Guid[3];
                    string reportTitle = "自定义-" + subname + "-学生进退步分析";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;
                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb3(dt, new DataSet(), reportTitle, filename + ".xls", subname, exidArr, listCon, strArr_kpi);
                    //Cache中设置状态
                    HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
                }
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Builds a class's term summary: one row per student in dtAyTermScore and one decimal
        /// column per exam table in dsAySubject. Each of these columns holds that student's 总分
        /// value, and a final column sums them. Exam names are also collected after the three fixed
        /// names into showStrArr, which goes with the table to NPOIHelper.ExportByWeb4.
        /// </summary>
        private void ExportAcademicTermScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string filename = context.Request.Form["filename"];
            try
            {
                string ayname = context.Request.Form["ayname"];
                string grname = context.Request.Form["grname"];
                string term = context.Request.Form["term"];
                Guid ayid = Guid.Parse(context.Request.Form["ayid"]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                DataTable dtAyTermScore = new DataTable();
                DataSet dsAySubject = new DataSet();
                ExamBLL.Instance.GetClassAcademicTermScoreReport(ayid, clid, ref dtAyTermScore, ref dsAySubject);
                //填充固定列
                foreach (DataColumn dc in dtAyTermScore.Columns)
                {
                    // Fixed columns display under their own names.
                    dc.ExtendedProperties["ColumnName"] = dc.ColumnName;
                }
                StringBuilder sbCollTitle = new StringBuilder("['班级名称','学号','姓名']");
                StringBuilder sbCollShow = new StringBuilder( "班级名称,学号,姓名,");
                for (int i = 0; i < dtAyTermScore.Rows.Count; i++)
                {
                    
                    DataRow drRow = dtAyTermScore.Rows[i];                    
                    foreach (DataTable dtSub in dsAySubject.Tables)
                    {
                        // Exam names are collected only on the first student row, so each exam is
                        // listed once. With no students, no exam names are added and no exam
                        // columns are created.
                        if (dtAyTermScore.Rows.IndexOf(drRow) == 0)
                        {
                            sbCollShow.AppendFormat("{0},", dtSub.ExtendedProperties["exname"]);
                        }
                        // The column name is the term plus the exam name, so term "T" and exam "E"
                        // give "TE"; the display name is the exam name alone.
                        if (!dtAyTermScore.Columns.Contains(term + dtSub.ExtendedProperties["exname"]))
                        {
                            dtAyTermScore.Columns.Add(term + dtSub.ExtendedProperties["exname"], typeof(decimal));
                            dtAyTermScore.Columns[dtAyTermScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtSub.ExtendedProperties["exname"];
                        }
                        // Each exam table is searched by stid. A student missing from it keeps
                        // DBNull, which the sum below skips.
                        DataRow[] drs = dtSub.Select(" stid='" + drRow["stid"] + "' ");
                        if (drs != null && drs.Length > 0)
                        {
                            drRow[term + Convert.ToString(dtSub.ExtendedProperties["exname"])] = drs[0]["总分"];
                        }
                    }
                }
                // Drops the trailing comma; the RemoveEmptyEntries split below would also discard
                // the empty tail.
                sbCollShow.Remove(sbCollShow.Length - 1, 1);
                string[] alloptions;
                alloptions = "班级名称,学号,姓名".Split(',');
                IList<string> listShow = new List<string>();
                for (int i = 0; i < alloptions.Length; i++)
                {
                    listShow.Add(alloptions[i]);
                }
                string downloadFileName;
                string reportTitle;
                string sheetName;
                string[] showStrArr = sbCollShow.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Thread.Sleep(500);
                // GetClassNameById is called separately for the file name, the title and the sheet
                // name.
                downloadFileName = string.IsNullOrWhiteSpace(filename) ? ayname + term + grname + ClBLL.Instance.GetClassNameById(clid) + "-学期总评" + ".xls" : filename + ".xls";
                reportTitle = ayname + term + grname + ClBLL.Instance.GetClassNameById(clid) + "-学期总评";
                sheetName = grname+ClBLL.Instance.GetClassNameById(clid) + "-学期总评";
                // stid is removed only after all lookups. The sum loop then starts at index 3,
                // which presumes exactly three fixed columns remain before the exam columns.
                dtAyTermScore.Columns.Remove("stid");
                dtAyTermScore.Columns.Add("学期总评成绩", typeof(decimal));
                dtAyTermScore.Columns[dtAyTermScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = "学期总评成绩";
                foreach (DataRow dr in dtAyTermScore.Rows)
                {
                    decimal sum = 0.0m;
                    // Sums from column 3 up to the one before the new total, skipping DBNull, so
                    // exam totals of 80, missing and 95 give 175. A student with no exam data gets
                    // 0 rather than DBNull.
                    for (int i = 3; i < dtAyTermScore.Columns.Count - 1; i++)
                    {
                        if (!Convert.DBNull.Equals(dr[i]))
                        {
                            sum += Convert.ToDecimal(dr[i]);
                        }
                    }
                    dr[dtAyTermScore.Columns.Count - 1] = sum;
                }
                NPOIHelper.ExportByWeb4(dtAyTermScore, reportTitle, downloadFileName, sheetName, dsAySubject.Tables.Count,ayname, term, listShow, showStrArr);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Year version of the term summary. It builds the same per-exam total columns, first for
        /// every exam table of the first term's DataSet and then for the second's, each prefixed
        /// with that DataSet's ayterm label, followed by one column summing all of them.
        /// </summary>
        private void ExportAcademicYearScoreReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string filename = context.Request.Form["filename"];
            try
            {
                string ayname = context.Request.Form["ayname"];
                string grname = context.Request.Form["grname"];
                int year = int.Parse(context.Request.Form["ayyear"]);
                Guid clid = Guid.Parse(context.Request.Form["clid"]);
                DataTable dtAyTermScore = new DataTable();
                DataSet dsAyShangTermSubject = new DataSet();
                DataSet dsAyXiaTermSubject = new DataSet();
                // The two term DataSets are filled separately, and each carries its own term label
                // in ExtendedProperties["ayterm"].
                ExamBLL.Instance.GetClassAcademicYearScoreReport(year, clid, ref dtAyTermScore, ref dsAyShangTermSubject, ref dsAyXiaTermSubject);
                //填充固定列
                foreach (DataColumn dc in dtAyTermScore.Columns)
                {
                    dc.ExtendedProperties["ColumnName"] = dc.ColumnName;
                }
                StringBuilder sbCollTitle = new StringBuilder("['班级名称','学号','姓名']");
                StringBuilder sbCollShow = new StringBuilder( "班级名称,学号,姓名,");
                for (int i = 0; i < dtAyTermScore.Rows.Count; i++)
                {
                    DataRow drRow = dtAyTermScore.Rows[i];

                    string term;
                    foreach (DataTable dtSub in dsAyShangTermSubject.Tables)
                    {
                        // The term prefix keeps same-named exams from the two terms in separate
                        // columns, as long as the two ayterm labels differ.
                        term = Convert.ToString(dsAyShangTermSubject.ExtendedProperties["ayterm"]);
                        if (dtAyTermScore.Rows.IndexOf(drRow) == 0)
                        {
                            sbCollShow.AppendFormat("{0},", dtSub.ExtendedProperties["exname"]);
                        }
                        if (!dtAyTermScore.Columns.Contains(term + dtSub.ExtendedProperties["exname"]))
                        {
                            dtAyTermScore.Columns.Add(term + dtSub.ExtendedProperties["exname"], typeof(decimal));
                            dtAyTermScore.Columns[dtAyTermScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtSub.ExtendedProperties["exname"];
                        }
                        DataRow[] drs = dtSub.Select(" stid='" + drRow["stid"] + "' ");
                        if (drs != null && drs.Length > 0)
                        {
                            drRow[term + Convert.ToString(dtSub.ExtendedProperties["exname"])] = drs[0]["总分"];
                        }
                    }
                    foreach (DataTable dtSub in dsAyXiaTermSubject.Tables)
                    {
                        term = Convert.ToString(dsAyXiaTermSubject.ExtendedProperties["ayterm"]);

                        if (dtAyTermScore.Rows.IndexOf(drRow) == 0)
                        {
                            sbCollShow.AppendFormat("{0},", dtSub.ExtendedProperties["exname"]);
                        }
                        if (!dtAyTermScore.Columns.Contains(term + dtSub.ExtendedProperties["exname"]))
                        {
                            dtAyTermScore.Columns.Add(term + dtSub.ExtendedProperties["exname"], typeof(decimal));
                            dtAyTermScore.Columns[dtAyTermScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = dtSub.ExtendedProperties["exname"];
                        }
                        DataRow[] drs = dtSub.Select(" stid='" + drRow["stid"] + "' ");
                        if (drs != null && drs.Length > 0)
                        {
                            drRow[term + Convert.ToString(dtSub.ExtendedProperties["exname"])] = drs[0]["总分"];
                        }
                    }
                }
                sbCollShow.Remove(sbCollShow.Length - 1, 1);
                string[] alloptions;
                alloptions = "班级名称,学号,姓名".Split(',');

                IList<string> listShow = new List<string>();
                for (int i = 0; i < alloptions.Length; i++)
                {
                    listShow.Add(alloptions[i]);
                }
                string[] showStrArr = sbCollShow.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Thread.Sleep(500);
                string downloadFileName = string.IsNullOrWhiteSpace(filename) ? ayname + grname + ClBLL.Instance.GetClassNameById(clid) + "-学年总评" + ".xls" : filename + ".xls";
                string reportTitle = ayname + grname + ClBLL.Instance.GetClassNameById(clid) + "-学年总评";
                string sheetName = grname + ClBLL.Instance.GetClassNameById(clid) + "-学年总评";
                dtAyTermScore.Columns.Remove("stid");
                dtAyTermScore.Columns.Add("学年总评成绩", typeof(decimal));
                dtAyTermScore.Columns[dtAyTermScore.Columns.Count - 1].ExtendedProperties["ColumnName"] = "学年总评成绩";
                foreach (DataRow dr in dtAyTermScore.Rows)
                {
                    decimal sum = 0.0m;
                    for (int i = 3; i < dtAyTermScore.Columns.Count - 1; i++)
                    {
                        if (!Convert.DBNull.Equals(dr[i]))
                        {
                            sum += Convert.ToDecimal(dr[i]);
                        }
                    }
                    dr[dtAyTermScore.Columns.Count - 1] = sum;
                }
                NPOIHelper.ExportByWeb5(dtAyTermScore, reportTitle, downloadFileName, sheetName, ayname, dsAyShangTermSubject.Tables.Count,dsAyXiaTermSubject.Tables.Count, listShow, showStrArr);
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Lists an exam's students for an optional class. With target TakeinExam it lists all
        /// examinees with room, seat and exam number; otherwise it lists only the absent students
        /// with class, code, name and sex. GetStudentsByExid fills both lists, and a false return
        /// raises ArgumentException, which leads to the error state.
        /// </summary>
        private void ExportTakeinExamStudentReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string filename = context.Request.Form["filename"];
            string target = context.Request.Form["target"];
            try
            {
                // clid stays a string and goes to GetStudentsByExid as is. The class name is
                // looked up only if clid parses as a Guid; otherwise the names leave it out.
                string clid = context.Request.Form["clid"];
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                int num = 0;
                ExamInfo exInfo = new ExamInfo();
                ExamBLL.Instance.GetExamById(exid, ref exInfo);

                IList<ExamstuInfo> listAll = new List<ExamstuInfo>();
                IList<ExamstuInfo> listAbsent = new List<ExamstuInfo>();
                DataTable dt = new DataTable();
                if (ExamBLL.Instance.GetStudentsByExid(exid, clid, ref listAll, ref listAbsent, out num))
                {
                    if (target == "TakeinExam")
                    {
                        // Column positions 1, 4, 5 and 6 (student code, room, seat, exam number)
                        // are the ones ImportExamineeNumber reads back, so this layout and that
                        // import have to change together.
                        dt.Columns.Add("班级名称", typeof(string));
                        dt.Columns.Add("学号", typeof(string));
                        dt.Columns.Add("姓名", typeof(string));
                        dt.Columns.Add("性别", typeof(string));
                        dt.Columns.Add("考场号", typeof(string));
                        dt.Columns.Add("坐位号", typeof(string));
                        dt.Columns.Add("考生号", typeof(string));
                        foreach(ExamstuInfo row in listAll)
                        {
                            DataRow dataRow = dt.NewRow();
                            dataRow["班级名称"]=row.Stuinfo.Clinfo.Clname;
                            dataRow["学号"]=row.Stuinfo.Stcode;
                            dataRow["姓名"]=row.Stuinfo.Stname;
                            dataRow["性别"]=row.Stuinfo.Sex;
                            dataRow["考场号"]=row.Roomnum;
                            dataRow["坐位号"]=row.Seatnum;
                            dataRow["考生号"]=row.Examnum;
                            dt.Rows.Add(dataRow);
                        }
                    }
                    else
                    {
                        dt.Columns.Add("班级名称", typeof(string));
                        dt.Columns.Add("学号", typeof(string));
                        dt.Columns.Add("姓名", typeof(string));
                        dt.Columns.Add("性别", typeof(string));
                        foreach (ExamstuInfo row in listAbsent)
                        {
                            DataRow dataRow = dt.NewRow();
                            dataRow["班级名称"] = row.Stuinfo.Clinfo.Clname;
                            dataRow["学号"] = row.Stuinfo.Stcode;
                            dataRow["姓名"] = row.Stuinfo.Stname;
                            dataRow["性别"] = row.Stuinfo.Sex;
                            dt.Rows.Add(dataRow);
                        }
                    }
                    Thread.Sleep(500);
                    string classname="";
                    Guid clidtemp;
                    if(Guid.TryParse(clid,out clidtemp))
                        classname = ClBLL.Instance.GetClassNameById(clidtemp);
                    // The title for the absent list gains the 未 (not) prefix; any target other
                    // than TakeinExam counts as the absent list.
                    string reportTitle = exInfo.Exname+classname + "-" + (target=="TakeinExam"?"":"未") + "参考学生信息";
                    string sheetName = exInfo.Exname + classname;
                    string downloadFileName = string.IsNullOrWhiteSpace(filename) ? exInfo.Exname + classname + ".xls" : filename + ".xls";
                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, downloadFileName, sheetName);
                }
                else
                {
                    throw new ArgumentException();
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Exports the question list for one exam and subject, one row per QuesInfo. Each row holds
        /// the sequence numbers, type, score, knowledge fields, ability level and expected scoring
        /// rate. A false return from QuesBLL.GetList raises ArgumentException and ends in the error
        /// state.
        /// </summary>
        private void ExportExaminationPaperTopicReport(HttpContext context)
        {
            string cacheid = context.Request.Form["cacheid"];
            string filename = context.Request.Form["filename"];
            try
            {
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                ExamInfo exInfo = new ExamInfo();
                ExamBLL.Instance.GetExamById(exid, ref exInfo);
                SubInfo subInfo = SubBLL.Instance.GetSubById(subid);

                DataTable dt = new DataTable();
                IList<QuesInfo> list = new List<QuesInfo>();
                if (QuesBLL.Instance.GetList(ref list, exid, subid))
                {
                    // Column types are fixed here (int sequence numbers, decimal score and rate),
                    // and each assignment below is converted to its column's type when the row is
                    // filled.
                    dt.Columns.Add("大题号", typeof(int));
                    dt.Columns.Add("小题号", typeof(int));
                    dt.Columns.Add("题型", typeof(string));
                    dt.Columns.Add("题分", typeof(decimal));
                    dt.Columns.Add("知识块", typeof(string));
                    dt.Columns.Add("知识点", typeof(string));
                    dt.Columns.Add("能力水平", typeof(string));
                    dt.Columns.Add("期望得分率", typeof(decimal)); 
                    foreach(QuesInfo qsinfo in list)
                    {
                        DataRow dr = dt.NewRow();
                        dr["大题号"] = qsinfo.PrimaryQuestionSeq;
                        dr["小题号"] = qsinfo.SubQuestionSeq;
                        dr["题型"] = qsinfo.QuestionType;
                        dr["题分"] = qsinfo.QuestionScore;
                        dr["知识块"] = qsinfo.KnowledgeBlock;
                        dr["知识点"] = qsinfo.KnowledgePoint;
                        dr["能力水平"] = qsinfo.AbilityLevel;
                        dr["期望得分率"] = qsinfo.ExpectRate;
                        dt.Rows.Add(dr);
                    }
                    string reportTitle = exInfo.Exname + "-" + subInfo.Subname + "-试题信息";
                    string sheetName = subInfo.Subname;
                    string downloadFileName = string.IsNullOrWhiteSpace(filename) ? exInfo.Exname + "-" + subInfo.Subname + "-试题信息.xls" : filename + ".xls";
                    ExameAnalysis.WebUtility.NPOIHelper.ExportByWeb(dt, reportTitle, downloadFileName, sheetName);
                    //Cache中设置状态
                    HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Imports room, seat and exam numbers for one exam from a sheet laid out like the
        /// TakeinExam export. Each row after the first two becomes an ExamstuInfo identified by
        /// student code. ExamBLL.ImportExamineeNumber stores the batch and reports how many records
        /// it took. Unlike most catches here, this catch does not clear the response.
        /// </summary>
        private void ImportExamineeNumber(HttpContext context)
        {
            context.Response.ContentType = "text/html";
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                Guid exid = Guid.Parse(context.Request.Form["exid"]);
                HttpFileCollection uploadFiles = context.Request.Files;
                StringBuilder sbHTML = new StringBuilder("[");
                Thread.Sleep(500);
                if (uploadFiles.Count > 0)
                {
                    HttpPostedFile file = uploadFiles[0];
                    if (file.ContentLength > 0 && System.IO.Path.GetExtension(file.FileName) == ".xls")
                    {
                        IList<ExamstuInfo> list = new List<ExamstuInfo>();
                        hssfworkbook = new HSSFWorkbook(file.InputStream);

                        ISheet sheet = hssfworkbook.GetSheetAt(0);
                        System.Collections.IEnumerator rows = sheet.GetRowEnumerator();
                        int i = 0;
                        while (rows.MoveNext())
                        {
                            // The two leading rows are skipped. Cells 0, 2 and 3 (class, name,
                            // sex) are never read.
                            if (i <= 1)
                            {
                                i++;
                                continue;
                            }
                            HSSFRow row1 = (HSSFRow)rows.Current;
                            ExamstuInfo examstuinfo = new ExamstuInfo();
                            // All four cells are read as text, so a number-typed room, seat or
                            // exam number cell throws and fails the whole file.
                            examstuinfo.Stuinfo.Stcode = row1.GetCell(1).StringCellValue;
                            examstuinfo.Roomnum = row1.GetCell(4).StringCellValue;
                            examstuinfo.Seatnum = row1.GetCell(5).StringCellValue;
                            examstuinfo.Examnum = row1.GetCell(6).StringCellValue;
                            list.Add(examstuinfo);
                        }
                        int result;
                        // result is the count reported in the success message; a false return
                        // gives the generic import failure.
                        if (ExamBLL.Instance.ImportExamineeNumber(exid,list,out result))
                        {
                            HttpRuntime.Cache[cacheid + "-state"] = @"['done', '成功导入" + result + "条记录']";
                        }
                        else
                        {
                            HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
                        }
                        return;
                    }
                    HttpRuntime.Cache[cacheid + "-state"] = @"['error', '扩展名只允许为xls的excel文件']";
                    return;
                }
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入文件不能为空']";
                return;

            }
            catch (Exception e)
            {
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导入失败']";
            }
        }

        /// <summary>
        /// Passes each exam table from the student tracking data for one subject to
        /// NPOIHelper.ExportByWeb6. The tables are passed as fetched, neither merged nor
        /// column-filtered. With no tables nothing is written, and the state still becomes done.
        /// </summary>
        private void ExportSubjectScoreAndRankReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] studentIds = context.Request.Form["stids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] basicColumns = context.Request["basickpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] exidArr = new Guid[exids.Length];
                Guid[] stidArr = new Guid[studentIds.Length];
                for (int i = 0; i < studentIds.Length; i++) stidArr[i] = Guid.Parse(studentIds[i]);
                for (int i = 0; i < exids.Length; i++) exidArr[i] = Guid.Parse(exids[i]);
                Guid subid = Guid.Parse(context.Request.Form["subid"]);
                DataSet ds = new DataSet();
                ExamBLL.Instance.GetStudentTrackingAnalysisTable(exidArr, stidArr, subid, ref ds);
                if (ds.Tables.Count > 0)
                {
                    string reportTitle = subname + "-历次考试成绩对照表";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;
                    NPOIHelper.ExportByWeb6(ds, reportTitle, filename + ".xls", subname);
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Composite-subject version, using GetStudentCompositeTrackingAnalysisTable keyed by
        /// subject name and the same ExportByWeb6 call.
        /// </summary>
        private void ExportCompositeSubjectScoreAndRankReport(HttpContext context)
        {
            string subname = context.Request.Form["subname"];
            string exname = context.Request.Form["exname"];
            string filename = context.Request.Form["filename"];
            string cacheid = context.Request.Form["cacheid"];
            try
            {
                string[] studentIds = context.Request.Form["stids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] exids = context.Request.Form["exids"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] basicColumns = context.Request["basickpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                string[] strArr = context.Request["kpi"].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                Guid[] exidArr = new Guid[exids.Length];
                Guid[] stidArr = new Guid[studentIds.Length];
                for (int i = 0; i < studentIds.Length; i++) stidArr[i] = Guid.Parse(studentIds[i]);
                for (int i = 0; i < exids.Length; i++) exidArr[i] = Guid.Parse(exids[i]);
                DataSet ds = new DataSet();
                ExamBLL.Instance.GetStudentCompositeTrackingAnalysisTable(exidArr, stidArr, subname, ref ds);
                if (ds.Tables.Count > 0)
                {
                    string reportTitle = subname + "-历次考试成绩对照表";
                    filename = string.IsNullOrWhiteSpace(filename) ? reportTitle : filename;
                    NPOIHelper.ExportByWeb6(ds, reportTitle, filename + ".xls", subname);
                }
                //Cache中设置状态
                HttpRuntime.Cache[cacheid + "-state"] = @"['done', '导出成功']";
            }
            catch (Exception e)
            {
                context.Response.ClearHeaders();
                context.Response.ClearContent();
                context.Response.Clear();
                HttpRuntime.Cache[cacheid + "-state"] = @"['error', '导出失败']";
            }
        }

        /// <summary>
        /// Serialises the current hssfworkbook into a new MemoryStream. Callers take ToArray, which
        /// copies all written bytes whatever the stream position.
        /// </summary>
        MemoryStream WriteToStream()
        {
            MemoryStream ms = new MemoryStream();
            hssfworkbook.Write(ms);
            return ms;
        }

        /// <summary>
        /// Replaces hssfworkbook with an empty .xls workbook and attaches document and summary
        /// property sets with fixed company and subject text. Each export that builds its sheet in
        /// this class calls it first, while the import paths assign the field from the upload
        /// instead.
        /// </summary>
        void InitializeWorkbook()
        {
            hssfworkbook = new HSSFWorkbook();

            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "NPOI Team";
            hssfworkbook.DocumentSummaryInformation = dsi;

            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Subject = "NPOI SDK Example";
            hssfworkbook.SummaryInformation = si;
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request, so the hssfworkbook
        /// field is never shared between concurrent requests.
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
