/*
 * Declares the data-access contracts the business layer calls, one interface per entity area,
 * built on Entity types and on System.Data tables and sets. Many members return success as a bool
 * and pass a numeric error code back through an out parameter, which any implementation must
 * assign before every normal return. Results usually come back through ref parameters, so an
 * implementation may fill the caller's object or replace it. Paged members take pageIndex and
 * pageSize and return a separate recordCount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Entity;

namespace IDAL
{
    public interface IAccountDAL
    {
        /// <summary>
        /// Because accountInfo is ref, the implementation can hand back a different AccountInfo
        /// instance than the one the caller passed. The caller must assign it before the call.
        /// </summary>
        bool CheckLogin(Guid ayid, ref AccountInfo accountInfo, RoleTypeEnum roleType, string userid, string password, out int errorcode);
        bool ChangePassword(string userid, string sourcePassword, string password, RoleTypeEnum roleType, out int errorcode);
    }

    public interface IAyDAL
    {
        bool Add(Entity.AyInfo ayInfo, bool isUpgrade, out int errorcode);
        bool Edit(Entity.AyInfo ayInfo, out int errorcode);
        bool GetPagedAyList(ref IList<AyInfo> list, int pageIndex, int pageSize, out int recordCount);
        /// <summary>
        /// This is one of the few members that return the entity directly instead of a bool with a
        /// ref result.
        /// </summary>
        AyInfo GetCurrentAyinfo();
        bool DeleteAy(Guid[] ayidArr, out int errorcode);
        bool UpgradeAy(Guid referenceAyid, out int errorcode);
        bool GetNotCurrentAyList(ref IList<AyInfo> list);
    }

    public interface IClDAL
    {
        bool AddOrUpdate(IList<ClassInfo> list, out int errorcode);
        string GetClassNameById(Guid clid);
        bool Edit(Guid ayid, Guid tcid, ClassInfo clInfo, out int errorcode);
        /// <summary>
        /// Takes both a year number and an ayid, where most other members here identify context by
        /// Guid alone.
        /// </summary>
        bool GetList(ref IList<ClassInfo> list, int year, Guid ayid);
        /// <summary>
        /// Gives two result lists at once, unjoinedList and joinedList, and both must be
        /// initialised by the caller because they are ref.
        /// </summary>
        bool GetListByExid(ExamInfo examInfo, ref IList<ClassInfo> unjoinedList, ref IList<ClassInfo> joinedList, out int errorcode);
        bool GetListByExids(Guid[] exidArr, ref IList<ClassInfo> list, out int errorcode);
        /// <summary>
        /// Returns the class itself and reports problems only through errorcode.
        /// GetAllClassByStcode, below, gives a list for the same stcode.
        /// </summary>
        ClassInfo GetClassByStcode(string stcode, out int errorcode);
        bool GetAllClassByStcode(string stcode, ref IList<ClassInfo> list, out int errorcode);
        bool Delete(Guid[] clidArr, out int errorcode);
    }

    public interface ICompositesubDAL
    {
        bool Add(CompositesubInfo comsubInfo, out int errorcode);
        bool AddBatchLine(CompositesubInfo comsubInfo, out int errorcode);
        bool AddSimple(CompositesubInfo comsubInfo, out int errorcode);
        bool GetCompositesubByExid(ref IList<CompositesubInfo> list, Guid exid, out int errorcode);
        bool GetExamsubInfoByComsubname(ref CompositesubInfo comsubInfo, Guid exid, string comsubname, out int errorcode);
    }

    public interface ICstDAL
    {
        bool AddOrUpdate(IList<CstInfo> list, out int errorcode);
        bool GetAllList(ref IList<CstInfo> list, Guid ayid, Guid clid);
        bool DeleteCst(Guid[] ids, out int errorcode);
    }

    public interface ICtDAL
    {
        bool Add(CtInfo ctInfo, out int errorcode);
        bool Edit(CtInfo ctInfo, out int errorcode);
        bool GetCtList(ref IList<CtInfo> list);
        bool GetPagedCtList(ref IList<CtInfo> list, int pageIndex, int pageSize, out int recordCount);
        bool Delete(Guid[] ctidArr, out int errorcode);
    }

    public interface IExamDAL
    {
        bool Add(ExamInfo examInfo, out int errorcode);
        bool Update(ExamInfo examInfo, out int errorcode);
        bool Delete(Guid[] exidArr, out int errorcode);
        bool GetExamById(Guid exid, ref ExamInfo examInfo);
        /// <summary>
        /// Here grade is a nullable int, so null can be passed, unlike the plain int grade in the
        /// IStuDAL paging members.
        /// </summary>
        bool GetPagedExam(ref IList<ExamInfo> list, int pageIndex, int pageSize, out int recordCount, string exname, Guid ayid, int? grade);
        bool AddClassesByExid(Guid exid, Guid[] clidArr, out int errorcode);
        /// <summary>
        /// This member takes clid as a string, while other members here take class ids as Guid. It
        /// fills two lists, joinedList and quitList.
        /// </summary>
        bool GetStudentsByExid(Guid exid, string clid, ref IList<ExamstuInfo> joinedList, ref IList<ExamstuInfo> quitList, out int errorcode);
        bool InitExamstudents(Guid exid, out int errorcode);
        bool DeleteAllExamstuByExid(Guid exid, out int errorcode);
        /// <summary>
        /// QuitExam and JoinExam take student ids as strings, while the tracking members below take
        /// Guid[] stidArr.
        /// </summary>
        bool QuitExam(Guid exid, string[] stidArr, out int errorcode);
        bool JoinExam(Guid exid, string[] stidArr, out int errorcode);
        /// <summary>
        /// Unlike most list-returning members, list is not ref. Results can reach the caller only
        /// through changes to the instance passed in, and a new list assigned inside an
        /// implementation would not be seen.
        /// </summary>
        bool GetExamByAyid(Guid ayid, IList<ExamInfo> list, out int errorcode);
        bool GetExamstuQuestionScoreTable(ref IList<ScoreInfo> list, Guid exid, Guid clid, Guid subid, out int errorcode);
        bool GetExamstuScoreTable(ref IList<ScoreInfo> list, Guid exid, Guid clid, Guid subid, out int errorcode);
        bool SaveExamstuScore(IList<ScoreInfo> list, out int errorcode);
        bool SaveExamstuQuestionScore(IList<ScoreInfo> list, out int errorcode);
        /// <summary>
        /// Returns an int and also two out values, fullscore and errorcode, which must both be
        /// assigned on every normal return.
        /// </summary>
        int GetInputtypeByEsid(Guid exid, Guid subid, out decimal fullscore, out int errorcode);
        bool GetScoreInputProgressByEsid(ref IList<SiProgressInfo> list, Guid exid, Guid subid, out int errorcode);
        bool GetScoreCalculateInfoByExid(ref IList<CalsubInfo> list, Guid exid, out int errorcode);
        /// <summary>
        /// Subject operations identify a subject by Guid subid, while their composite counterparts,
        /// such as the next member, identify it by a string name. The same pairing runs through the
        /// score tables and analysis members below.
        /// </summary>
        bool CalculateSubjectScore(Guid exid, Guid subid, out int errorcode);
        bool CalculateCompositesubjectScore(Guid exid, string subname, out int errorcode);
        DataTable GetClassScoreTableByEcsid(Guid exid, Guid clid, Guid subid);
        DataTable GetGradeScoreTableByEsid(Guid exid, Guid subid);
        DataTable GetClassCompositescoreTableByEcsid(Guid exid, Guid clid, string subname);
        DataTable GetGradeCompositescoreTableByEsid(Guid exid, string subname);
        DataSet GetComplexscoreTableByEcsid(Guid exid, Guid[] clidArr, Guid[] subidArr);
        /// <summary>
        /// Gives two results: the returned DataTable and the DataSet written through ds.
        /// </summary>
        DataTable GetExamSubjectAnalysisTableByEcsid(Guid ayid, Guid exid, Guid[] clidArr, Guid subid, ref DataSet ds);
        DataTable GetExamCompositesubAnalysisTableByEcsid(Guid ayid, Guid exid, Guid[] clidArr, string subname, ref DataSet ds);
        bool GetExamstudentByEcids(ref IList<StuInfo> list, Guid[] exidArr, string clid);
        bool GetStudentTrackingAnalysisTable(Guid[] exidArr, Guid[] stidArr, Guid subid, ref DataSet ds);
        bool GetStudentCompositeTrackingAnalysisTable(Guid[] exidArr, Guid[] stidArr, string subname, ref DataSet ds);
        bool GetClassTrackingAnalysisTable(Guid ayid, Guid[] exidArr, Guid[] clidArr, Guid subid, ref DataSet ds);
        bool GetClassCompositeTrackingAnalysisTable(Guid ayid, Guid[] exidArr, Guid[] clidArr, string subname, ref DataSet ds);
        /// <summary>
        /// Each import reports affectedRows as well as errorcode, so a partial result is visible to
        /// the caller.
        /// </summary>
        bool ImportExamstuScore(IList<ScoreInfo> list, out int affectedRows, out int errorcode);
        bool ImportExamstuQuestionScore(IList<ScoreInfo> list, out int affectedRows, out int errorcode);
        /// <summary>
        /// Takes two exam ids, refexid and curexid, and writes its table through the ref dt, which
        /// is also how GenerateExamineeNumber receives its reference exam.
        /// </summary>
        bool GetExamSubjectStudentRankAndPercentileChangeAnalysisTable(Guid refexid, Guid curexid, Guid[] stidArr, Guid subid, ref DataTable dt);
        bool GetExamCompositeSubjectStudentRankAndPercentileChangeAnalysisTable(Guid refexid, Guid curexid, Guid[] stidArr, string subname, ref DataTable dt);
        /// <summary>
        /// Fills three separate DataSets through ref parameters, so the caller must supply three
        /// variables.
        /// </summary>
        bool GetExamSomeStudentsAllSubjectsScore(Guid exid, Guid clid, Guid[] stidArr, Guid[] subidArr, ref DataSet ds1, ref DataSet ds2, ref DataSet ds3);
        bool GetExamSomeClassesAllSubjectsScore(Guid exid, Guid[] clidArr, Guid[] subidArr, ref DataSet ds);
        bool GetClassAcademicTermScoreReport(Guid ayid, Guid clid, ref DataTable dt, ref DataSet ds);
        /// <summary>
        /// The year report is keyed by an int ayyear, while the term report above takes a Guid
        /// ayid.
        /// </summary>
        bool GetClassAcademicYearScoreReport(int ayyear, Guid clid, ref DataTable dt, ref DataSet ds1, ref DataSet ds2);
        bool GetExamsBySaid(Guid ayid, string stcode, ref IList<ExamInfo> list);
        Entity.InputScoreUser GetInputScoreUser(Guid exid, Guid subid);
        Entity.ExamStatus GetExamStatus(Guid exid);
        bool GetExamByGrade(ref IList<Entity.ExamInfo> list, Guid exid);
        bool GenerateExamineeNumber(Guid refexid, Guid exid, string subname, int roomcapacity, string prefix, out int errorcode);
        bool ImportExamineeNumber(Guid exid, IList<ExamstuInfo> list, out int affectedRows);
    }

    public interface IExamsubDAL
    {
        bool Add(ExamsubInfo examsubInfo, out int errorcode);
        bool AddBatchLine(ExamsubInfo examsubInfo, out int errorcode);
        /// <summary>
        /// path is ref, so the caller's variable may hold a different string after the call. The
        /// same holds for the two members that follow.
        /// </summary>
        bool AddOrUpdateExampaper(ExamsubInfo examsubInfo, ref string path);
        bool AddOrUpdateTwowaytable(ExamsubInfo examsubInfo, ref string path);
        bool AddOrUpdateOtherfiles(ExamsubInfo examsubInfo, ref string path);
        bool GetExamsubByExid(ref IList<ExamsubInfo> list, Guid exid, out int errorcode);
        bool AddSimple(ExamsubInfo examsubInfo, out int errorcode);
        bool GetExamsubInfoByEsid(ref ExamsubInfo examsubInfo, Guid exid, Guid subid, out int errorcode);
    }

    public interface INoticeDAL
    {
        bool Add(NoticeInfo noticeInfo, out int errorcode);
        /// <summary>
        /// Returns only a bool, with no error code, unlike Add.
        /// </summary>
        bool Delete(Guid[] noticeId);
        bool GetPagedNoticeList(ref IList<NoticeInfo> list, int pageIndex, int pageSize, out int recordCount);
    }

    public interface IQuesDAL
    {
        /// <summary>
        /// This AddOrUpdate takes its list by ref, so the caller's list may be replaced, unlike the
        /// by-value lists of the other AddOrUpdate members.
        /// </summary>
        bool AddOrUpdate(ref IList<QuesInfo> list, out int errorcode);
        bool GetList(ref IList<QuesInfo> list, Guid exid, Guid subid);
        bool Delete(Guid exid, Guid subid, out int errorcode);
    }

    public interface IRoleDAL
    {
        bool AddBatch(IList<RoleInfo> roleList, out int errorcode);
    }

    public interface ISiDAL
    {
        bool AddOrUpdate(IList<SiInfo> list, out int errorcode);
        bool AddOrUpdateComsub(IList<SiInfo> list, out int errorcode);
        bool Delete(Guid exid, Guid subid, int intype);
        bool DeleteComsub(Guid exid, string compositesubname, int intype);
        /// <summary>
        /// Two GetList overloads differ only in whether the subject is a Guid subid or a string
        /// comsubname. A null literal for the fourth argument would be ambiguous between them.
        /// </summary>
        bool GetList(ref IList<SiInfo> list, Guid exid, Guid subid, int intype);
        bool GetList(ref IList<SiInfo> list, Guid exid, string comsubname, int intype);
    }

    public interface IStuDAL
    {
        bool Add(StuInfo stuInfo, out int errorcode);
        bool AddBatch(IList<StuInfo> list, out int affectedRows, out int errorcode);
        bool Update(StuInfo stuInfo, out int errorcode);
        bool GetStudentById(Guid stid, ref StuInfo stuInfo);
        bool GetStudentByCode(string stcode, ref StuInfo stuInfo);
        bool GetPagedStudent(ref IList<StuInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname, int grade, string clid);
        bool GetPagedStudentAccount(ref IList<AccountInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname, int grade, string clid, int lockStatus, int assignStatus);
        bool GetAllStudents(ref IList<StuInfo> list, int grade, string clid);
        /// <summary>
        /// Reports affectCount instead of an error code.
        /// </summary>
        bool ShiftClass(Guid ayid, Guid[] stidArr, Guid destinationclid, string userCode, string remark, out int affectCount);
        bool GetPagedShiftClassStudent(ref IList<ShiftClassInfo> list, int pageIndex, int pageSize, out int recordCount, string stcode, string stname);
        bool Delete(Guid[] stidArr, out int errorcode);
        /// <summary>
        /// GenerateBatchAccount, ResetPassword and SetLockStatus have the same signatures here as
        /// in ITcDAL and take arrays of user codes.
        /// </summary>
        bool GenerateBatchAccount(int generatetype, string preaccount, string[] stcodeArr);
        bool ResetPassword(string[] usercodeArr);
        bool SetLockStatus(string[] usercodeArr, int lockStatus);
    }

    public interface ISubDAL
    {
        bool Add(SubInfo subInfo, out int errorcode);
        bool Edit(SubInfo subInfo, out int errorcode);
        bool GetPagedList(ref IList<SubInfo> list, int pageIndex, int pageSize, out int recordCount);
        /// <summary>
        /// Not paged, yet it still reports a recordCount through out.
        /// </summary>
        bool GetAllList(ref IList<SubInfo> list, out int recordCount);
        bool GetSubByExid(ref IList<SubInfo> list, Guid exid, bool excluded);
        bool GetSubByExids(ref IList<SubInfo> list, Guid[] exidArr);
        bool GetCompositesubByExid(ref IList<SubInfo> list, Guid exid);
        SubInfo GetSubById(Guid subid);
        /// <summary>
        /// Fills CompositesubInfo objects, while GetCompositesubByExid above fills SubInfo objects.
        /// </summary>
        bool GetCompositeSubByExids(ref IList<CompositesubInfo> list, Guid[] exidArr);
        bool Delete(Guid[] subidArr, out int errorcode);
    }

    public interface ITcDAL
    {
        bool Add(TcInfo tcInfo, out int errorcode);
        bool AddBatch(IList<TcInfo> list, out int affectedRows, out int errorcode);
        bool Update(TcInfo tcInfo, out int errorcode);
        bool GetPagedTeacher(ref IList<TcInfo> list, int pageIndex, int pageSize, out int recordCount, string tccode, string tcname, string edulevel);
        bool GetPagedTeacherAccount(ref IList<AccountInfo> list, int pageIndex, int pageSize, out int recordCount, string tccode, string tcname, string edulevel, int lockStatus, int assignStatus);
        /// <summary>
        /// tcid is a string here, while Delete takes teacher ids as Guid[].
        /// </summary>
        bool GetTeacherById(string tcid, ref TcInfo tcInfo);
        bool GetAllTeacher(ref IList<TcInfo> list, string edulevel);
        bool GetTeacher(ref IList<TcInfo> list, string tccode, string tcname, string edulevel);
        /// <summary>
        /// Each Save*Settings member takes an array of strings and has a matching GetCurrent*List
        /// member that reads back with the same ayid, grade and subid arguments.
        /// </summary>
        bool SaveSchoolMasterSettings(string[] schoolmasters, Guid ayid, out int errorcode);
        bool GetCurrentSchoolMasterList(ref IList<SchoolMasterInfo> list, Guid ayid);
        bool SaveGradeMasterSettings(string[] grademasters, Guid ayid, int grade, out int errorcode);
        bool GetCurrentGradeMasterList(ref IList<GradeMasterInfo> list, Guid ayid, int grade);
        bool SaveGradeSubjectMasterSettings(string[] gradesubjectmasters, Guid ayid, int grade, Guid subid, out int errorcode);
        bool GetCurrentGradeSubjectMasterList(ref IList<GradeSubjectMasterInfo> list, Guid ayid, int grade, Guid subid);
        bool SaveExaminationMasterSettings(string[] examinationmasters, Guid ayid, out int errorcode);
        /// <summary>
        /// Uses the same SchoolMasterInfo element type as GetCurrentSchoolMasterList.
        /// </summary>
        bool GetCurrentExaminationMasterList(ref IList<SchoolMasterInfo> list, Guid ayid);
        bool GenerateBatchAccount(int generatetype, string preaccount, string[] tccodeArr);
        bool ResetPassword(string[] usercodeArr);
        bool SetLockStatus(string[] usercodeArr, int lockStatus);
        bool Delete(Guid[] tcidArr, out int errorcode);
    }

}
