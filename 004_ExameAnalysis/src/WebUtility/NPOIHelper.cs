/*
 * Builds .xls workbooks with NPOI from DataTable data and sends them to the current HTTP response
 * as a file download. Each public ExportByWeb method passes its inputs to a layout method, which
 * maps the table's columns to HeaderColumn entries that each carry a label and an optional group.
 * CreateWorkbook then writes a merged title row, one or two header rows and the data rows, freezes
 * the panes below the header and sizes the columns. WriteToResponse serializes the result.
 * BuildWorkbook6 instead stacks one block per table in a single sheet. Column widths are gathered
 * in a list while cells are written and applied at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace ExameAnalysis.WebUtility
{
    /// <summary>
    /// NPOI导出Excel(.xls)帮助类：各报表的布局，统一写入HttpContext.Current.Response
    /// </summary>
    public static class NPOIHelper
    {
        /// <summary>
        /// 表头中的一列：Group为上层表头(为null时该列的表头上下两行合并)，Label为列标题
        /// </summary>
        private class HeaderColumn
        {
            /// <summary>
            /// The DataColumn whose row values WriteTable writes under this header. Sheet column
            /// order comes from the list of HeaderColumn entries, not from the table.
            /// </summary>
            public DataColumn Column;
            public string Label;
            public string Group;
            /// <summary>
            /// Consecutive grouped columns with equal GroupId share one merged upper cell. The
            /// Group text is not compared, so two neighbouring groups with the same name but
            /// different ids stay separate. The default of -1 is used for ungrouped columns.
            /// </summary>
            public int GroupId;

            public HeaderColumn(DataColumn column, string label, string group = null, int groupId = -1)
            {
                Column = column;
                Label = label;
                Group = group;
                GroupId = groupId;
            }
        }

        #region 公共导出方法

        /// <summary>
        /// 导出普通报表：标题行、列名行、数据行
        /// </summary>
        public static void ExportByWeb(DataTable dt, string headerText, string fileName, string sheetName)
        {
            WriteToResponse(BuildWorkbook(dt, headerText, sheetName), fileName);
        }

        /// <summary>
        /// 导出综合成绩报表：基本列与组合总分列上下合并，各科目的列归在科目名(ds.Tables[i].ExtendedProperties["subname"])下
        /// </summary>
        public static void ExportByWeb2(DataTable dt, DataSet ds, string headerText, string fileName, string sheetName, Guid[] subidArr, List<string> masterKpi, string[] kpiArr, List<string> compKpi)
        {
            WriteToResponse(BuildWorkbook2(dt, ds, headerText, sheetName, masterKpi, compKpi), fileName);
        }

        /// <summary>
        /// 导出追踪分析报表：基本列上下合并，每次考试的指标列归在考试名(ds.Tables[i].ExtendedProperties["exname"])下；
        /// ds无表时(进退步分析)各列按列名，带考试日期(ExtendedProperties["Date"])的列在列名下再显示日期
        /// </summary>
        public static void ExportByWeb3(DataTable dt, DataSet ds, string headerText, string fileName, string sheetName, Guid[] exidArr, List<string> kpiList, string[] kpiArr)
        {
            WriteToResponse(BuildWorkbook3(dt, ds, headerText, sheetName, kpiList, kpiArr), fileName);
        }

        /// <summary>
        /// 导出学期总评报表：固定列(listShow)、本学期各次考试列(showArr中的)归在“学年+学期”下、学期总评成绩
        /// </summary>
        public static void ExportByWeb4(DataTable dt, string headerText, string fileName, string sheetName, int subjectTableCount, string ayname, string term, IList<string> listShow, string[] showArr)
        {
            WriteToResponse(BuildWorkbook4(dt, headerText, sheetName, subjectTableCount, ayname, term, listShow, showArr), fileName);
        }

        /// <summary>
        /// 导出学年总评报表：固定列(listShow)、上/下学期各次考试列(showArr中的)分别归在“学年+学期”下、学年总评成绩
        /// </summary>
        public static void ExportByWeb5(DataTable dt, string headerText, string fileName, string sheetName, string ayname, int term1TableCount, int term2TableCount, IList<string> listShow, string[] showArr)
        {
            WriteToResponse(BuildWorkbook5(dt, headerText, sheetName, ayname, term1TableCount, term2TableCount, listShow, showArr), fileName);
        }

        /// <summary>
        /// 导出历次考试成绩对照表：同一工作表中依次写出ds的每张表(考试名与日期、列名、数据)
        /// </summary>
        public static void ExportByWeb6(DataSet ds, string headerText, string fileName, string sheetName)
        {
            WriteToResponse(BuildWorkbook6(ds, headerText, sheetName), fileName);
        }

        #endregion

        #region 各报表布局

        private static HSSFWorkbook BuildWorkbook(DataTable dt, string headerText, string sheetName)
        {
            // Every column is ungrouped, so the sheet gets a single header row.
            List<HeaderColumn> columns = dt.Columns.Cast<DataColumn>().Select(dc => new HeaderColumn(dc, LabelOf(dc))).ToList();
            return CreateWorkbook(dt, columns, headerText, sheetName);
        }

        private static HSSFWorkbook BuildWorkbook2(DataTable dt, DataSet ds, string headerText, string sheetName, List<string> masterKpi, List<string> compKpi)
        {
            //dt的列依次为：基本列(masterKpi)、各科目的指标列、组合总分列(compKpi)；各科目列数与ds中对应表去掉基本列和组合列后的列数相同
            List<HeaderColumn> columns = new List<HeaderColumn>();
            // A null DataSet gives zero tables, so every non-basic column ends up ungrouped.
            int tableCount = ds == null ? 0 : ds.Tables.Count;
            // table is the index of the DataSet table whose subject columns are being matched, and
            // remaining counts how many more dt columns still belong to it.
            int table = -1, remaining = 0;
            foreach (DataColumn dc in dt.Columns)
            {
                string label = LabelOf(dc);
                // Basic and combined-score columns are never grouped and do not use up a subject's
                // count, wherever they sit in dt.
                if (Has(masterKpi, label) || Has(compKpi, label))
                {
                    columns.Add(new HeaderColumn(dc, label));
                    continue;
                }
                // When the current subject is used up, the loop moves to the next table and skips
                // any table that has no subject columns. Example: tables with 3 and 2 subject
                // columns put dt's first three non-basic columns under table 0's subname and the
                // next two under table 1's.
                while (remaining <= 0 && table + 1 < tableCount)
                {
                    table++;
                    remaining = ds.Tables[table].Columns.Cast<DataColumn>().Count(c => !Has(masterKpi, c.ColumnName) && !Has(compKpi, c.ColumnName));
                }
                if (remaining > 0)
                {
                    remaining--;
                    // The table index becomes the GroupId, so two adjacent subjects with the same
                    // subname still get separate merged cells.
                    columns.Add(new HeaderColumn(dc, label, Convert.ToString(ds.Tables[table].ExtendedProperties["subname"]), table));
                }
                else
                {
                    // Non-basic columns beyond the total counted in the DataSet are written
                    // without a group.
                    columns.Add(new HeaderColumn(dc, label));
                }
            }
            return CreateWorkbook(dt, columns, headerText, sheetName);
        }

        private static HSSFWorkbook BuildWorkbook3(DataTable dt, DataSet ds, string headerText, string sheetName, List<string> kpiList, string[] kpiArr)
        {
            //每次考试的指标列名为“指标名+考试名”，按考试顺序分组，组内按kpiArr顺序
            List<HeaderColumn> examColumns = new List<HeaderColumn>();
            // The set lets the second loop skip exam columns. Because HashSet.Add returns false
            // for a column already in the set, a column matched by two indicator and exam pairs
            // appears only once.
            HashSet<DataColumn> used = new HashSet<DataColumn>();
            for (int i = 0; ds != null && i < ds.Tables.Count; i++)
            {
                string exname = Convert.ToString(ds.Tables[i].ExtendedProperties["exname"]);
                // Indicators listed in kpiList are left out here and stay among the basic columns.
                // A null kpiArr yields no exam columns.
                foreach (string kpi in (kpiArr ?? new string[0]).Where(k => !Has(kpiList, k)))
                {
                    // The DataColumnCollection name indexer returns null for a missing name, so
                    // indicator and exam pairs that have no column are skipped.
                    DataColumn dc = dt.Columns[kpi + exname];
                    if (dc != null && used.Add(dc))
                    {
                        // Only the indicator goes in the lower row, because the exam name is
                        // written once above it. The table index i identifies the group.
                        examColumns.Add(new HeaderColumn(dc, kpi, exname, i));
                    }
                }
            }
            //其余列(基本列)在前；列上带考试日期的，列名下再显示日期
            List<HeaderColumn> columns = new List<HeaderColumn>();
            foreach (DataColumn dc in dt.Columns)
            {
                if (used.Contains(dc)) continue;
                string label = LabelOf(dc);
                string date = FormatDate(dc.ExtendedProperties["Date"]);
                // A column whose date differs from its label becomes a one-column group, with the
                // label in the upper row and the date below it. The id -2 - Ordinal is unique per
                // column and cannot equal -1 or any exam index, so adjacent dated columns are
                // never merged. For example, ordinal 0 gives -2 and ordinal 3 gives -5.
                columns.Add(date == null || date == label
                    ? new HeaderColumn(dc, label)
                    : new HeaderColumn(dc, date, label, -2 - dc.Ordinal));
            }
            // Exam columns are placed after all other columns, whatever their position in dt.
            columns.AddRange(examColumns);
            return CreateWorkbook(dt, columns, headerText, sheetName);
        }

        private static HSSFWorkbook BuildWorkbook4(DataTable dt, string headerText, string sheetName, int subjectTableCount, string ayname, string term, IList<string> listShow, string[] showArr)
        {
            return CreateWorkbook(dt, TermColumns(dt, subjectTableCount, ayname, term, listShow, showArr), headerText, sheetName);
        }

        private static HSSFWorkbook BuildWorkbook5(DataTable dt, string headerText, string sheetName, string ayname, int term1TableCount, int term2TableCount, IList<string> listShow, string[] showArr)
        {
            // Passing null as the term makes TermColumns take each exam's semester from its column
            // name. One call therefore covers both semesters, using the combined exam count.
            return CreateWorkbook(dt, TermColumns(dt, term1TableCount + term2TableCount, ayname, null, listShow, showArr), headerText, sheetName);
        }

        /// <summary>
        /// 学期/学年总评的列：dt为固定列、examCount个考试列(列名为“学期+考试名”)、最后一列总评成绩。
        /// 固定列只显示listShow中的，考试列只显示showArr中的并按学期归在“学年+学期”下，总评列总是显示。
        /// term为null时学期取自列名去掉考试名后的前缀(学年总评的上学期/下学期)
        /// </summary>
        private static List<HeaderColumn> TermColumns(DataTable dt, int examCount, string ayname, string term, IList<string> listShow, string[] showArr)
        {
            int count = dt.Columns.Count;
            // fixedCount counts only the leading columns whose labels are in listShow, and it
            // keeps the exam range from starting inside them.
            int fixedCount = dt.Columns.Cast<DataColumn>().TakeWhile(dc => Has(listShow, LabelOf(dc))).Count();
            // The exam columns are the examCount columns just before the last one, but they never
            // begin before fixedCount, and a negative count is treated as zero. Example: with 10
            // columns, examCount 4 and fixedCount 3, examStart is 5. Columns 5 to 8 are then exams
            // and column 9 is the total.
            int examStart = Math.Max(count - 1 - Math.Max(examCount, 0), fixedCount);
            List<HeaderColumn> columns = new List<HeaderColumn>();
            List<string> groups = new List<string>();
            for (int i = 0; i < count; i++)
            {
                DataColumn dc = dt.Columns[i];
                string label = LabelOf(dc);
                if (i < examStart)
                {
                    // Columns before the exam range whose labels are not in listShow are dropped.
                    if (Has(listShow, label)) columns.Add(new HeaderColumn(dc, label));
                }
                else if (i < count - 1)
                {
                    if (!Has(showArr, label)) continue;
                    // With no term given, the prefix is the column name with the label cut from
                    // its end. A name that does not end with the label gets an empty prefix.
                    // Example: the name "T1Mid" with the label "Mid" gives "T1".
                    string prefix = term ?? (dc.ColumnName.EndsWith(label, StringComparison.Ordinal) ? dc.ColumnName.Substring(0, dc.ColumnName.Length - label.Length) : "");
                    // Each distinct prefix takes the index of its first appearance as its group
                    // id. The group text is the academic year name plus the prefix.
                    if (!groups.Contains(prefix)) groups.Add(prefix);
                    columns.Add(new HeaderColumn(dc, label, ayname + prefix, groups.IndexOf(prefix)));
                }
                else
                {
                    // The last column is always kept and never grouped.
                    columns.Add(new HeaderColumn(dc, label));
                }
            }
            return columns;
        }

        private static HSSFWorkbook BuildWorkbook6(DataSet ds, string headerText, string sheetName)
        {
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ISheet sheet = hssfworkbook.CreateSheet(SafeSheetName(sheetName));
            ICellStyle[] styles = CreateStyles(hssfworkbook);
            // The widest table sets the title's merge span. An empty DataSet gives 1, which leaves
            // the title unmerged.
            int maxColumns = ds.Tables.Cast<DataTable>().Select(t => t.Columns.Count).DefaultIfEmpty(1).Max();
            // One width list serves all blocks, so each sheet column is sized to the longest text
            // found in any block.
            List<int> widths = new List<int>();
            int rowIndex = WriteTitleRow(sheet, 0, headerText, maxColumns - 1, styles[0], 25);
            foreach (DataTable dt in ds.Tables)
            {
                //每次考试一块：考试名(日期)、列名、数据，块之间空一行
                string date = FormatDate(dt.ExtendedProperties["date"]);
                // The block title is the exam name, followed by the date in parentheses when the
                // lower-case "date" property formats to a value.
                string blockTitle = Convert.ToString(dt.ExtendedProperties["exname"]) + (date == null ? "" : "(" + date + ")");
                List<HeaderColumn> columns = dt.Columns.Cast<DataColumn>().Select(dc => new HeaderColumn(dc, LabelOf(dc))).ToList();
                // A height of 0 keeps the default row height, and block titles use the header
                // style.
                rowIndex = WriteTitleRow(sheet, rowIndex, blockTitle, columns.Count - 1, styles[1], 0);
                // Adding 1 leaves an empty row between blocks. This layout sets no freeze pane.
                rowIndex = WriteTable(sheet, rowIndex, dt, columns, styles[1], widths) + 1;
            }
            SetColumnWidths(sheet, widths);
            return hssfworkbook;
        }

        #endregion

        #region 公共写入方法

        /// <summary>
        /// 新建工作簿，写入一张表：标题行(合并、加粗、居中)、一行或两行表头、数据行
        /// </summary>
        private static HSSFWorkbook CreateWorkbook(DataTable dt, IList<HeaderColumn> columns, string headerText, string sheetName)
        {
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            ISheet sheet = hssfworkbook.CreateSheet(SafeSheetName(sheetName));
            ICellStyle[] styles = CreateStyles(hssfworkbook);
            List<int> widths = new List<int>();
            // The title merges across all output columns.
            int rowIndex = WriteTitleRow(sheet, 0, headerText, columns.Count - 1, styles[0], 25);
            // headerRows must use the same test as WriteTable so that the freeze line falls right
            // under the header.
            int headerRows = columns.Any(c => c.Group != null) ? 2 : 1;
            WriteTable(sheet, rowIndex, dt, columns, styles[1], widths);
            // Freezing at rowIndex + headerRows keeps the title and header rows visible while
            // scrolling. No columns are frozen.
            sheet.CreateFreezePane(0, rowIndex + headerRows, 0, rowIndex + headerRows);
            SetColumnWidths(sheet, widths);
            return hssfworkbook;
        }

        /// <summary>
        /// 样式：[0]标题 20号加粗居中，[1]表头 10号加粗居中
        /// </summary>
        private static ICellStyle[] CreateStyles(HSSFWorkbook hssfworkbook)
        {
            // Index 0 is the title style and index 1 the header style. Data cells get no style.
            ICellStyle[] styles = new ICellStyle[2];
            int[] fontSizes = { 20, 10 };
            for (int i = 0; i < styles.Length; i++)
            {
                ICellStyle headStyle = hssfworkbook.CreateCellStyle();
                headStyle.Alignment = HorizontalAlignment.Center;
                headStyle.VerticalAlignment = VerticalAlignment.Center;
                IFont font = hssfworkbook.CreateFont();
                font.FontHeightInPoints = fontSizes[i];
                // A Boldweight of 700 is bold.
                font.Boldweight = 700;
                headStyle.SetFont(font);
                styles[i] = headStyle;
            }
            return styles;
        }

        /// <summary>
        /// 写一行合并到lastColumn列的标题，返回下一行行号
        /// </summary>
        private static int WriteTitleRow(ISheet sheet, int rowIndex, string text, int lastColumn, ICellStyle style, float height)
        {
            IRow headerRow = sheet.CreateRow(rowIndex);
            // A height of 0 or less keeps the default row height.
            if (height > 0) headerRow.HeightInPoints = height;
            ICell cell = headerRow.CreateCell(0);
            cell.SetCellValue(text ?? "");
            cell.CellStyle = style;
            // No merge is added for zero or one column, since a merged region needs at least two
            // cells.
            if (lastColumn > 0)
            {
                sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex, 0, lastColumn));
            }
            return rowIndex + 1;
        }

        /// <summary>
        /// 写表头与数据行，返回下一行行号。有分组时表头两行：上行为分组名(连续同组合并)，下行为列标题；无分组的列上下合并
        /// </summary>
        private static int WriteTable(ISheet sheet, int rowIndex, DataTable dt, IList<HeaderColumn> columns, ICellStyle headStyle, List<int> widths)
        {
            bool twoRows = columns.Any(c => c.Group != null);
            IRow headerRow = sheet.CreateRow(rowIndex);
            IRow headerRow2 = twoRows ? sheet.CreateRow(rowIndex + 1) : null;
            for (int i = 0; i < columns.Count; i++)
            {
                HeaderColumn column = columns[i];
                // Every header cell in both rows is created and styled, so merged areas and empty
                // upper-row cells carry the header style.
                headerRow.CreateCell(i).CellStyle = headStyle;
                if (twoRows) headerRow2.CreateCell(i).CellStyle = headStyle;
                if (column.Group == null)
                {
                    headerRow.GetCell(i).SetCellValue(column.Label);
                    // An ungrouped column spans both header rows when there are two.
                    if (twoRows) sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex + 1, i, i));
                    UpdateWidth(widths, i, column.Label);
                    continue;
                }
                headerRow2.GetCell(i).SetCellValue(column.Label);
                UpdateWidth(widths, i, column.Label);
                // If the previous column continues the same group, that column has already written
                // and merged the group cell.
                if (i > 0 && columns[i - 1].Group != null && columns[i - 1].GroupId == column.GroupId) continue;
                int last = i;
                while (last + 1 < columns.Count && columns[last + 1].Group != null && columns[last + 1].GroupId == column.GroupId) last++;
                headerRow.GetCell(i).SetCellValue(column.Group);
                if (last > i) sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex, i, last));
            }
            rowIndex += twoRows ? 2 : 1;
            foreach (DataRow dr in dt.Rows)
            {
                IRow dataRow = sheet.CreateRow(rowIndex++);
                for (int i = 0; i < columns.Count; i++)
                {
                    // Values are read by DataColumn, so sheet order follows the columns list. The
                    // returned text updates the column width.
                    UpdateWidth(widths, i, SetCellValue(dataRow.CreateCell(i), dr[columns[i].Column]));
                }
            }
            return rowIndex;
        }

        /// <summary>
        /// 按类型写单元格：数字为数值，DBNull为空，日期为yyyy-MM-dd文本，其余为文本；返回显示的文本
        /// </summary>
        private static string SetCellValue(ICell cell, object value)
        {
            // Null and DBNull leave the created cell empty and add no width.
            if (value == null) return "";
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.DBNull:
                    return "";
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // Numbers are stored as double so Excel treats them as numeric. The returned
                    // text is the original value's string form and is used for width.
                    cell.SetCellValue(Convert.ToDouble(value));
                    return Convert.ToString(value);
                case TypeCode.DateTime:
                    // Dates are written as text, not as Excel date cells.
                    string date = ((DateTime)value).ToString("yyyy-MM-dd");
                    cell.SetCellValue(date);
                    return date;
                default:
                    string text = Convert.ToString(value);
                    cell.SetCellValue(text);
                    return text;
            }
        }

        /// <summary>
        /// 将Excel的xls内容写入HttpContext.Current.Response
        /// </summary>
        private static void WriteToResponse(HSSFWorkbook hssfworkbook, string fileName)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The workbook is serialized to memory first, so nothing reaches the response if
                // writing fails.
                hssfworkbook.Write(ms);
                HttpResponse response = HttpContext.Current.Response;
                // Clear discards any output already buffered, so the file bytes are not mixed with
                // page content.
                response.Clear();
                response.ContentType = "application/vnd.ms-excel";
                //UrlEncode把空格编码为+，浏览器不会还原，改为%20
                response.AddHeader("Content-Disposition", string.Format("attachment;filename={0}", HttpUtility.UrlEncode(fileName).Replace("+", "%20")));
                response.BinaryWrite(ms.ToArray());
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 列标题：ExtendedProperties["ColumnName"]，没有则为列名
        /// </summary>
        private static string LabelOf(DataColumn dc)
        {
            // A missing property yields null, which Convert.ToString turns into an empty string,
            // so the column name is used instead.
            string label = Convert.ToString(dc.ExtendedProperties["ColumnName"]);
            return string.IsNullOrEmpty(label) ? dc.ColumnName : label;
        }

        private static bool Has(IEnumerable<string> list, string value)
        {
            // A null list counts as containing nothing.
            return list != null && list.Contains(value);
        }

        /// <summary>
        /// 把yyyyMMdd格式的日期显示为yyyy-MM-dd；空日期(00010101)返回null，其他文本原样返回
        /// </summary>
        private static string FormatDate(object value)
        {
            string text = Convert.ToString(value);
            DateTime date;
            // Empty input and the text "00010101" both give null, which callers treat as no date.
            if (string.IsNullOrEmpty(text) || text == "00010101") return null;
            // Eight-digit yyyyMMdd text is reformatted with dashes. Anything that does not parse
            // is returned unchanged.
            return DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date.ToString("yyyy-MM-dd") : text;
        }

        /// <summary>
        /// 工作表名不能为空、不能含 / \ ? * [ ] : ，且不超过31个字符
        /// </summary>
        private static string SafeSheetName(string sheetName)
        {
            // Blank names become "Sheet1". Other names are trimmed before CreateSafeSheetName.
            return string.IsNullOrWhiteSpace(sheetName) ? "Sheet1" : WorkbookUtil.CreateSafeSheetName(sheetName.Trim());
        }

        /// <summary>
        /// Pads the list with zeros up to the column and keeps the largest width seen. Example:
        /// "ab" followed by two CJK characters counts 2 + 4 = 6.
        /// </summary>
        private static void UpdateWidth(List<int> widths, int column, string text)
        {
            while (widths.Count <= column) widths.Add(0);
            //中文按两个字符宽计算
            int width = (text ?? "").Sum(c => c > 255 ? 2 : 1);
            if (width > widths[column]) widths[column] = width;
        }

        private static void SetColumnWidths(ISheet sheet, List<int> widths)
        {
            for (int i = 0; i < widths.Count; i++)
            {
                // NPOI measures column width in 1/256 of a character. Widths get two characters of
                // padding and are capped at 100, so a width of 6 becomes 8 * 256 = 2048.
                sheet.SetColumnWidth(i, Math.Min(widths[i] + 2, 100) * 256);
            }
        }

        #endregion
    }
}
