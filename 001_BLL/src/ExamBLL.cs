/*
 * Gives the rest of the program one shared entry point for exam work, reached through Instance. It
 * covers creating and removing exams, linking classes, and enrolling or withdrawing students. It
 * also handles entering and importing scores, running subject and composite-subject calculations,
 * producing score, analysis, tracking and term or year reports, and assigning examinee numbers.
 * Every public method passes its arguments unchanged to the data-access object held in dal and
 * returns its result. Out error codes, record counts and ref lists or DataSets are all filled in
 * there, so validation and failure handling come from that layer.
 */
using System;
using System.Collections.Generic;
using IDAL;
using DALFactory;
using Entity;
using System.Collections;
using System.Data;
namespace BLL
{
    /// <summary>
    /// 项目请求文件描述: 考试业务逻辑层（BLL）
    /// </summary>
    public class ExamBLL
    {
        private static ExamBLL instance = null;
        /// <summary>
        /// Obtained from the factory when the type is initialized and then shared by every call on
        /// the single instance, so no method here creates its own data-access object.
        /// </summary>
        private static readonly IExamDAL dal = DataAccess.CreateExam();
        private static Object o = new object();

        /// <summary>
        /// Private so that Instance is the only way to get an ExamBLL.
        /// </summary>
        private ExamBLL() { }
        public static ExamBLL Instance
        {
            get
            {
                // Double-checked creation: the outer test avoids taking the lock after the first
                // construction, and the repeated test inside the lock keeps two threads that both
                // saw null from creating two objects.
                if (instance == null)
                {
                    lock (o)
                    {
                        if (instance == null)
                        {
                            instance = new ExamBLL();
                        }
                    }
                }
                return instance;
            }
        }

        public bool Add(ExamInfo examInfo, out int errorcode) 
        {
            return dal.Add(examInfo, out errorcode);
        }

        public bool Update(ExamInfo examInfo, out int errorcode) 
        {
            return dal.Update(examInfo, out errorcode);
        }

        public bool Delete(Guid[] exidArr, out int errorcode)
        {
            // The whole array of exam ids goes to the data layer in one call, and errorcode is set
            // there.
            return dal.Delete(exidArr, out errorcode);
        }

        public bool GetExamById(Guid exid, ref ExamInfo examInfo)
        {
            return dal.GetExamById(exid, ref examInfo);
        }

        /// <summary>
        /// Paging and filtering are done by the data layer, which also sets recordCount. grade is
        /// nullable, so a caller can pass null, and the data layer decides what null means.
        /// </summary>
        public bool GetPagedExam(ref IList<ExamInfo> list, int pageIndex, int pageSize, out int recordCount, string exname, Guid ayid, int? grade) 
        {
            return dal.GetPagedExam(ref list, pageIndex, pageSize, out recordCount, exname, ayid, grade);
        }

        public bool AddClassesByExid(Guid exid, Guid[] clidArr, out int errorcode) 
        {
            return dal.AddClassesByExid(exid, clidArr, out errorcode);
        }

        /// <summary>
        /// Unlike most methods here, the class is given as a string rather than a Guid. joinedList
        /// and quitList are passed by ref, so the data layer can fill or replace both.
        /// </summary>
        public bool GetStudentsByExid(Guid exid, string clid, ref IList<ExamstuInfo> joinedList, ref IList<ExamstuInfo> quitList, out int errorcode) 
        {
            return dal.GetStudentsByExid(exid, clid, ref joinedList, ref quitList, out errorcode);
        }

        public bool InitExamstudents(Guid exid, out int errorcode) 
        {
            return dal.InitExamstudents(exid, out errorcode);
        }

        public bool DeleteAllExamstuByExid(Guid exid, out int errorcode) 
        {
            return dal.DeleteAllExamstuByExid(exid, out errorcode);
        }

        /// <summary>
        /// QuitExam and JoinExam take student ids as strings and pass the whole array through in
        /// one call.
        /// </summary>
        public bool QuitExam(Guid exid, string[] stidArr, out int errorcode) 
        {
            return dal.QuitExam(exid, stidArr, out errorcode);
        }

        public bool JoinExam(Guid exid, string[] stidArr, out int errorcode)
        {
            return dal.JoinExam(exid, stidArr, out errorcode);
        }

        public bool GetExamByAyid(Guid ayid, IList<ExamInfo> list, out int errorcode) 
        {
            // Here the list is passed by value, not by ref, so results reach the caller only
            // through changes made to the list object it supplied. If the data layer assigns a new
            // list, the caller does not see it.
            return dal.GetExamByAyid(ayid, list, out errorcode);
        }

        /// <summary>
        /// The question-level and whole-score table methods share the same exam, class and subject
        /// keys, and the save methods below take lists of the same ScoreInfo type.
        /// </summary>
        public bool GetExamstuQuestionScoreTable(ref IList<ScoreInfo> list, Guid exid, Guid clid, Guid subid, out int errorcode) 
        {
            return dal.GetExamstuQuestionScoreTable(ref list, exid, clid, subid, out errorcode);
        }

        public bool GetExamstuScoreTable(ref IList<ScoreInfo> list, Guid exid, Guid clid, Guid subid, out int errorcode) 
        {
            return dal.GetExamstuScoreTable(ref list, exid, clid, subid, out errorcode);
        }

        public bool SaveExamstuScore(IList<ScoreInfo> list, out int errorcode) 
        {
            return dal.SaveExamstuScore(list, out errorcode);
        }

        public bool SaveExamstuQuestionScore(IList<ScoreInfo> list, out int errorcode) 
        {
            return dal.SaveExamstuQuestionScore(list, out errorcode);
        }

        /// <summary>
        /// Returns an int input type from the data layer and passes its fullscore and errorcode
        /// outputs straight through.
        /// </summary>
        public int GetInputtypeByEsid(Guid exid, Guid subid, out decimal fullscore, out int errorcode) 
        {
            return dal.GetInputtypeByEsid(exid, subid,out fullscore, out errorcode);
        }

        public bool GetScoreInputProgressByEsid(ref IList<SiProgressInfo> list, Guid exid, Guid subid, out int errorcode) 
        {
            return dal.GetScoreInputProgressByEsid(ref list, exid, subid, out errorcode);
        }

        public bool GetScoreCalculateInfoByExid(ref IList<CalsubInfo> list, Guid exid, out int errorcode)
        {
            return dal.GetScoreCalculateInfoByExid(ref list, exid, out errorcode);
        }

        /// <summary>
        /// Calculation runs per subject by Guid, while the composite variant below identifies its
        /// subject by a name string.
        /// </summary>
        public bool CalculateSubjectScore(Guid exid, Guid subid, out int errorcode)
        {
            return dal.CalculateSubjectScore(exid, subid, out errorcode);
        }

        public bool CalculateCompositesubjectScore(Guid exid, string subname, out int errorcode) 
        {
            return dal.CalculateCompositesubjectScore(exid, subname, out errorcode);
        }

        /// <summary>
        /// These report methods have no error code; they return whatever DataTable the data layer
        /// builds.
        /// </summary>
        public DataTable GetClassScoreTableByEcsid(Guid exid, Guid clid, Guid subid) 
        {
            return dal.GetClassScoreTableByEcsid(exid, clid, subid);
        }

        public DataTable GetGradeScoreTableByEsid(Guid exid, Guid subid)
        {
            return dal.GetGradeScoreTableByEsid(exid, subid);
        }

        public DataTable GetClassCompositescoreTableByEcsid(Guid exid, Guid clid, string subname) 
        {
            return dal.GetClassCompositescoreTableByEcsid(exid, clid, subname);
        }

        public DataTable GetGradeCompositescoreTableByEsid(Guid exid, string subname) 
        {
            return dal.GetGradeCompositescoreTableByEsid(exid, subname);
        }

        /// <summary>
        /// Several classes and subjects are passed together as arrays, and the result is a DataSet
        /// rather than a single table.
        /// </summary>
        public DataSet GetComplexscoreTableByEcsid(Guid exid, Guid[] clidArr, Guid[] subidArr) 
        {
            return dal.GetComplexscoreTableByEcsid(exid, clidArr, subidArr);
        }

        /// <summary>
        /// The two analysis methods return a DataTable and may also fill or replace the caller's
        /// DataSet through ref ds, so one call yields two results.
        /// </summary>
        public DataTable GetExamSubjectAnalysisTableByEcsid(Guid ayid, Guid exid, Guid[] clidArr, Guid subid, ref DataSet ds) 
        {
            return dal.GetExamSubjectAnalysisTableByEcsid(ayid, exid, clidArr, subid, ref ds);
        }

        public DataTable GetExamCompositesubAnalysisTableByEcsid(Guid ayid ,Guid exid, Guid[] clidArr, string subname, ref DataSet ds) 
        {
            return dal.GetExamCompositesubAnalysisTableByEcsid(ayid,exid, clidArr, subname, ref ds);
        }

        public bool GetExamstudentByEcids(ref IList<StuInfo> list, Guid[] exidArr, string clid) 
        {
            return dal.GetExamstudentByEcids(ref list, exidArr, clid);
        }

        /// <summary>
        /// The tracking methods return only a bool; their tables come back through ref ds.
        /// </summary>
        public bool GetStudentTrackingAnalysisTable(Guid[] exidArr, Guid[] stidArr, Guid subid, ref DataSet ds) 
        {
            return dal.GetStudentTrackingAnalysisTable(exidArr, stidArr, subid, ref ds);
        }

        public bool GetStudentCompositeTrackingAnalysisTable(Guid[] exidArr, Guid[] stidArr, string subname, ref DataSet ds) 
        {
            return dal.GetStudentCompositeTrackingAnalysisTable(exidArr,stidArr,subname,ref ds);
        }

        public bool GetClassTrackingAnalysisTable(Guid ayid, Guid[] exidArr, Guid[] clidArr, Guid subid, ref DataSet ds) 
        {
            return dal.GetClassTrackingAnalysisTable(ayid,exidArr, clidArr, subid, ref ds);
        }

        public bool GetClassCompositeTrackingAnalysisTable(Guid ayid, Guid[] exidArr, Guid[] clidArr, string subname, ref DataSet ds) 
        {
            return dal.GetClassCompositeTrackingAnalysisTable(ayid, exidArr, clidArr, subname, ref ds);
        }
        
        /// <summary>
        /// 导入考生成绩
        /// </summary>
        /// <param name="list"></param>
        /// <param name="affectedRows">导入考生成绩的记录总数（包含成功导入的记录数和导入失败的记录数）</param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool ImportExamstuScore(IList<ScoreInfo> list, out int affectedRows, out int errorcode) 
        {
            // As an out parameter, affectedRows is assigned by the data-layer call, and the
            // caller's earlier value is never read.
            return dal.ImportExamstuScore(list, out affectedRows, out errorcode);        
        }

        public bool ImportExamstuQuestionScore(IList<ScoreInfo> list, out int affectedRows, out int errorcode) 
        {
            return dal.ImportExamstuQuestionScore(list, out affectedRows, out errorcode);
        }

        public bool GetExamSubjectStudentRankAndPercentileChangeAnalysisTable(Guid refexid, Guid curexid, Guid[] stidArr, Guid subid, ref DataTable dt) 
        {
            // Takes a reference exam id and a current exam id for the given students, and returns
            // its table through ref dt.
            return dal.GetExamSubjectStudentRankAndPercentileChangeAnalysisTable(refexid,curexid,stidArr,subid,ref dt);
        }

        public bool GetExamCompositeSubjectStudentRankAndPercentileChangeAnalysisTable(Guid refexid, Guid curexid, Guid[] stidArr, string subname, ref DataTable dt) 
        {
            return dal.GetExamCompositeSubjectStudentRankAndPercentileChangeAnalysisTable(refexid, curexid, stidArr, subname, ref dt);
        }

        public bool GetExamSomeStudentsAllSubjectsScore(Guid exid, Guid clid, Guid[] stidArr, Guid[] subidArr, ref DataSet ds1, ref DataSet ds2, ref DataSet ds3) 
        {
            // A single data-layer call fills or replaces three separate DataSets through ref.
            return dal.GetExamSomeStudentsAllSubjectsScore(exid,clid,stidArr,subidArr,ref ds1,ref ds2,ref ds3);
        }

        public bool GetExamSomeClassesAllSubjectsScore(Guid exid, Guid[] clidArr, Guid[] subidArr, ref DataSet ds) 
        {
            return dal.GetExamSomeClassesAllSubjectsScore(exid,clidArr,subidArr,ref ds);
        }

        public bool GetClassAcademicTermScoreReport(Guid ayid, Guid clid, ref DataTable dt, ref DataSet ds) 
        {
            return dal.GetClassAcademicTermScoreReport(ayid,clid,ref dt,ref ds);
        }

        /// <summary>
        /// The year report is keyed by an int year, while the term report above is keyed by ayid.
        /// </summary>
        public bool GetClassAcademicYearScoreReport(int ayyear, Guid clid, ref DataTable dt, ref DataSet ds1, ref DataSet ds2) 
        {
            return dal.GetClassAcademicYearScoreReport(ayyear, clid, ref dt, ref ds1, ref ds2);
        }


        public bool GetExamsBySaid(Guid ayid, string stcode, ref IList<ExamInfo> list) 
        {
            return dal.GetExamsBySaid(ayid, stcode, ref list);
        }
    
        /// <summary>
        /// 获得可输入成绩的用户类型
        /// </summary>
        /// <param name="exid">考试标识</param>
        /// <param name="subid">科目标识</param>
        public InputScoreUser GetInputScoreType(Guid exid, Guid subid) 
        {
            // The public name differs from the data-layer method it calls, GetInputScoreUser. Both
            // ids pass through unchanged, and that method's InputScoreUser result is returned.
            return dal.GetInputScoreUser(exid,subid);
        }

        public ExamStatus GetExamStatus(Guid exid) 
        {
            return dal.GetExamStatus(exid);
        }

        public bool GetExamByGrade(ref IList<ExamInfo> list, Guid exid) 
        {
            return dal.GetExamByGrade(ref list,exid);
        }

        /// <summary>
        /// 生成考号
        /// </summary>
        /// <param name="refexid"></param>
        /// <param name="exid"></param>
        /// <param name="subname"></param>
        /// <param name="roomcapacity"></param>
        /// <param name="prefix"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool GenerateExamineeNumber(Guid refexid, Guid exid, string subname,int roomcapacity,string prefix, out int errorcode) 
        {
            // All numbering inputs, including refexid, subname, roomcapacity and prefix, go to the
            // data layer unchanged in one call.
            return dal.GenerateExamineeNumber(refexid, exid, subname, roomcapacity, prefix, out errorcode);
        }

        /// <summary>
        /// 批量导入考号
        /// </summary>
        /// <param name="exid"></param>
        /// <param name="list">考生考号列表</param>
        /// <param name="affectedRows">导入考生考号的记录总数（包含成功导入的记录数和导入失败的记录数）</param>
        /// <returns></returns>
        public bool ImportExamineeNumber(Guid exid, IList<ExamstuInfo> list, out int affectedRows) 
        {
            // Unlike the score imports, this one has no error code, so the outcome is reported
            // only by the bool and affectedRows.
            return dal.ImportExamineeNumber(exid, list, out affectedRows);
        }
             
    }
}
