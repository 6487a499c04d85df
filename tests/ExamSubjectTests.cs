/*
 * Exercises how an exam subject is configured through its HTTP handlers: basic settings, batch
 * lines, questions, score intervals, attachments and composite subjects. Each test builds its own
 * exam and subjects through ExamSetup, whose Major suffix keeps subject names distinct. Results
 * are checked in four ways: handler return strings ("0" when accepted, "1" when refused), rendered
 * page HTML, a workbook exported through NPOI, and SQL on the tables behind them. Uploads go
 * through a multipart post, and their outcome is read afterwards from the import-state handler
 * under the same cacheid.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using NPOI.SS.UserModel;
using Xunit;

namespace Tests
{
    [Collection("web")]
    public class ExamSubjectTests
    {
        private readonly WebFixture web;

        public ExamSubjectTests(WebFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void AnExamSubjectGetsItsSettingsQuestionsAndScoreIntervals()
        {
            ExamSetup s = new ExamSetup(web);
            Guid exid = s.AddExam("期中" + s.Major), subid = s.Subject("化学" + s.Major);
            string e = exid.ToString(), sub = subid.ToString(), listPage = "/Pages/ExamsubList.aspx?egrade=2026&exname=x&exid=" + e;
            // Before it is added, the subject is offered as an option on the exam's subject list
            // page.
            Assert.Contains("value='" + sub + "'>化学", s.Get(listPage));
            string[] add = { "action", "addsub", "exid", e, "exname", "期中", "subid", sub, "subname", "化学", "fullscore", "100" };
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/ExamsubList.ashx", add));
            // Posting the same add a second time returns "1" instead of creating a duplicate.
            Assert.Equal("1", WebFixture.Post(s.Client, "/Pages/HttpHandler/ExamsubList.ashx", add));

            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/ExamsubDetail.ashx", "action", "addBasicInfo", "exid", e, "subid", sub, "inputtype", "1",
                "inputuser", "2", "conversionrules", "0", "exdate", "2026-11-03", "excellent", "85", "good", "75", "normal", "60", "poor", "40", "fullscore", "100"));
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/ExamsubDetail.ashx", "action", "AddBatchLine", "exid", e, "subid", sub,
                "firstbatchline", "80", "secondbatchline", "70", "threebatchline", "60"));
            // The list row reflects the settings posted above, including the exam date 2026-11-03.
            string list = s.Get(listPage);
            Assert.Contains("<td>小题分</td>", list);
            Assert.Contains("<td>是</td><td>任课老师</td><td>2026-11-03</td>", list);
            string detailPage = "/Pages/ExamsubDetail.aspx?fullscore=100&subname=x&exid=" + e + "&subid=" + sub;
            // The detail page renders the batch line with two decimals, so 80 appears as "80.00".
            Assert.Contains("id=\"firstbatchline\" size=\"5\" value=\"80.00\"", s.Get(detailPage));

            // Two question records are separated by '$'. Each one is a '|'-joined row that starts
            // with exid and subid.
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/QuestionList.ashx", "action", "add",
                "data", e + "|" + sub + "|1|1|选择题|40|物质|元素|识记|0.9$" + e + "|" + sub + "|2|1|实验题|60|实验|滴定|应用|0.5"));
            // The page echoes the second question with its score shown as "60.00" and its last
            // field as "0.5000".
            Assert.Contains("['2', '1', '实验题', '60.00', '实验', '滴定', '应用', '0.5000']", s.Get(detailPage));
            // Only the fourth row of the first sheet is checked. Its third and fourth cells must
            // hold "实验题" and the number 60.
            IRow topic = s.Download("action", "ExportExaminationPaperTopicReport", "cacheid", "t", "exid", e, "subid", sub, "filename", "").GetSheetAt(0).GetRow(3);
            Assert.Equal("实验题|60", topic.GetCell(2).StringCellValue + "|" + topic.GetCell(3).NumericCellValue);

            // Two intervals, 85 to 100 and 60 to 85, are separated by '$'.
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", "action", "add", "data", "优秀|85|100|" + sub + "|" + e + "|100|0|1$及格|60|85|" + sub + "|" + e + "|100|0|2"));
            string[] intervals = { "action", "GetExamSubjectSi", "exid", e, "subid", sub, "intype", "0" };
            // The response is two bracketed lists joined by '|'. In the first list, the interval
            // name carries the suffix "人数".
            Assert.Contains("'及格人数', '60.00', '85.00', '0', '" + e + "', '" + sub + "', '2']]|[[", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", intervals));
            Assert.Contains("['及格', '60.00', '85.00', '2']", s.Get("/Pages/SiList.aspx?fullscore=100&intype=0&exid=" + e + "&subid=" + sub));
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", "action", "delete", "exid", e, "subid", sub, "intype", "0"));
            // After the delete, both lists come back empty.
            Assert.Equal("[]|[]", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", intervals));
            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/QuestionList.ashx", "action", "delete", "exid", e, "subid", sub));
            // A question delete without a question number removes every question row of the exam.
            Assert.Equal(0, Convert.ToInt32(web.Sql("select count(*) from [tab_exam.subject.question] where exid='" + e + "'")));
        }

        [Fact]
        public void AnAttachmentIsStoredUnderFilePathAndReplacesTheLastOne()
        {
            ExamSetup s = new ExamSetup(web);
            Guid exid = s.AddExam("期中" + s.Major), subid = s.Subject("生物" + s.Major);
            s.AddSubject(exid, subid, "0");
            string column = string.Format("select twowaytable from [tab_exam.subject] where exid='{0}' and subid='{1}'", exid, subid);

            Assert.Equal("['done', '上传成功']", Upload(s, exid, subid, "table.txt", "双向细目表"));
            string first = Convert.ToString(web.Sql(column));
            // The stored value is an app-relative path. Stripping '~' turns it into a URL that
            // serves the uploaded text.
            Assert.StartsWith("~/UploadFiles/", first);
            Assert.Equal("双向细目表", s.Get(first.TrimStart('~')));
            Assert.Contains(first.TrimStart('~'), s.Get("/Pages/ExamsubDetail.aspx?fullscore=100&subname=x&exid=" + exid + "&subid=" + subid));

            Assert.Equal("['done', '上传成功']", Upload(s, exid, subid, "table2.txt", "第二版"));
            // Substring(2) drops "~/" so the path can be joined with WebRoot. The first file must
            // then be gone from disk.
            Assert.False(File.Exists(Path.Combine(web.WebRoot, first.Substring(2).TrimStart('/'))));
            Assert.Equal("第二版", File.ReadAllText(Path.Combine(web.WebRoot, Convert.ToString(web.Sql(column)).Substring(2).TrimStart('/'))));
            // A file named with an .exe extension is refused, and the refusal comes back as an
            // error pair.
            Assert.Equal("['error', '不允许上传此种类型的文件']", Upload(s, exid, subid, "table.exe", "x"));
        }

        /// <summary>The page's attachment form: three file inputs in order, attachid 1 (two-way table) names the one sent.</summary>
        private static string Upload(ExamSetup s, Guid exid, Guid subid, string fileName, string text)
        {
            // A fresh cacheid per upload means the state query below reads this upload's result
            // and not an earlier one.
            string cacheid = Guid.NewGuid().ToString("N");
            MultipartFormDataContent form = new MultipartFormDataContent();
            foreach (string[] f in new[] { new[] { "cacheid", cacheid }, new[] { "attachid", "1" }, new[] { "exid", exid.ToString() }, new[] { "subid", subid.ToString() } })
            {
                form.Add(new StringContent(f[1]), f[0]);
            }
            // Three parts, file0 to file2, are sent. Only file1 carries bytes and a file name, and
            // the other two go with an empty name and no content.
            for (int i = 0; i < 3; i++)
            {
                ByteArrayContent part = new ByteArrayContent(i == 1 ? System.Text.Encoding.UTF8.GetBytes(text) : new byte[0]);
                // Name and FileName are given with their own quotes, so the header carries quoted
                // values.
                part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"file" + i + "\"", FileName = "\"" + (i == 1 ? fileName : "") + "\"" };
                form.Add(part);
            }
            // The upload must finish before the state is queried, so the call blocks on the post.
            // Its response body is ignored.
            s.Client.PostAsync("/Pages/HttpHandler/UploadFile.ashx", form).Wait();
            return WebFixture.Post(s.Client, "/Pages/HttpHandler/ImportState.ashx", "action", "queryProcessing", "cacheid", cacheid);
        }

        [Fact]
        public void ACompositeSubjectGetsItsScoreIntervalsAndBatchLines()
        {
            ExamSetup s = new ExamSetup(web);
            Guid exid = s.AddExam("期中" + s.Major), physics = s.Subject("物理" + s.Major), chemistry = s.Subject("化学" + s.Major);
            s.AddSubject(exid, physics, "0");
            s.AddSubject(exid, chemistry, "0");
            string e = exid.ToString(), handler = "/Pages/HttpHandler/CompositesubList.ashx";
            // Each subject option carries id, full score with two decimals, and name, joined by
            // '|'.
            Assert.Contains("value='" + physics + "|100.00|物理" + s.Major + "'", s.Get("/Pages/CompositesubList.aspx?egrade=2026&exname=x&exid=" + e));
            // Members are comma-separated, each written as id|full score|name. Their scores of 100
            // and 100 add up to the composite's 200.
            string[] add = { "action", "addsub", "exid", e, "exname", "期中", "compositesubname", "理综", "compositefullscore", "200",
                "subject", physics + "|100|物理," + chemistry + "|100|化学" };
            Assert.Equal("0", WebFixture.Post(s.Client, handler, add));
            Assert.Equal("1", WebFixture.Post(s.Client, handler, add));
            Assert.Equal("['理综']", WebFixture.Post(s.Client, handler, "action", "GetCompositesubByExid", "exid", e));
            Assert.Contains("理综（满分 200，", s.Get("/Pages/CompositesubDetail.aspx?compositesubname=%E7%90%86%E7%BB%BC&compositefullscore=200&exid=" + e));

            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", "action", "addComsub", "data", "高分|160|200|理综|" + e + "|200|0|1"));
            string[] intervals = { "action", "GetExamCompositesubSi", "exid", e, "subname", "理综", "intype", "0" };
            Assert.Contains("'高分人数', '160.00', '200.00', '0', '" + e + "'", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", intervals));
            Assert.Equal("0", WebFixture.Post(s.Client, handler, "action", "AddBatchLine", "exid", e, "compositesubname", "理综",
                "firstbatchline", "170", "secondbatchline", "150", "threebatchline", "130"));
            // The batch line is stored on each member row of the composite, so two rows match for
            // the two subjects.
            Assert.Equal(2, Convert.ToInt32(web.Sql("select count(*) from [tab_compositesubject] where firstbatchline=170 and threebatchline=130 and exid='" + e + "'")));
            // Setting batch lines on a composite name the exam doesn't have returns "1".
            Assert.Equal("1", WebFixture.Post(s.Client, handler, "action", "AddBatchLine", "exid", e, "compositesubname", "文综",
                "firstbatchline", "170", "secondbatchline", "150", "threebatchline", "130"));

            Assert.Equal("0", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", "action", "deleteComsub", "exid", e, "compositesubname", "理综", "intype", "0"));
            Assert.Equal("[]|[]", WebFixture.Post(s.Client, "/Pages/HttpHandler/SiList.ashx", intervals));

            // A member subject stored without a full mark (NULL) is still listed and shown.
            web.Sql(string.Format("insert into [tab_compositesubject] (exid, exname, subid, subname, compositesubname, compositefullscore) values ('{0}', '期中', '{1}', '生物', '综合', 100)", e, Guid.NewGuid()));
            Assert.Contains("'综合'", WebFixture.Post(s.Client, handler, "action", "GetCompositesubByExid", "exid", e));
            Assert.Contains("综合（满分 100，生物）", s.Get("/Pages/CompositesubDetail.aspx?compositefullscore=100&exid=" + e + "&compositesubname=" + Uri.EscapeDataString("综合")));
        }
    }
}
