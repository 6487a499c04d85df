<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.AmysqlLeft" %>
<%@ Import Namespace="Entity" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>菜单</title>
<style>a { display: block; margin: 4px 8px; } h4 { margin: 10px 4px 4px; }</style></head>
<body>
<%
    // 菜单：每项为 角色、标题、地址；标题以“#”开头的是分组
    const int sys = (int)RoleTypeEnum.SystemAdministrator, exm = (int)RoleTypeEnum.ExaminationMaster,
        lead = (int)(RoleTypeEnum.SchoolMaster | RoleTypeEnum.GradeMaster | RoleTypeEnum.GradeSubjectMaster),
        tea = (int)(RoleTypeEnum.HeadTeacher | RoleTypeEnum.NormalTeacher), stu = (int)RoleTypeEnum.Student;
    object[] menu = {
        sys | exm, "#系统设置", "",
        sys, "学年学期", "/Pages/AyList.aspx", sys, "班级类型", "/Pages/CtList.aspx", sys, "学科", "/Pages/SubList.aspx",
        sys, "公告", "/Pages/NoticeAdd.aspx", sys, "学校类型", "/Setup.aspx", sys, "软件注册", "/RegisterSoft.aspx",
        sys | exm, "#教师与学生", "",
        sys, "教师", "/Pages/TcList.aspx", sys, "导入教师", "/Pages/ImportTeacher.aspx",
        sys, "教师账户", "/Pages/AssignTeacherAccount.aspx", sys, "校领导", "/Pages/SetSchoolMaster.aspx",
        sys, "考务管理人员", "/Pages/SetExaminationMaster.aspx", sys, "年级组长", "/Pages/SetGradeMaster.aspx",
        sys, "备课组长", "/Pages/SetGradeSubjectMaster.aspx",
        sys | exm, "班级", "/Pages/ClassList.aspx", sys | exm, "班主任", "/Pages/HeadTcList.aspx", sys | exm, "任课教师", "/Pages/CstList.aspx",
        sys | exm, "学生", "/Pages/StuList.aspx", sys, "学生账户", "/Pages/AssignStudentAccount.aspx",
        sys | exm, "学生调班", "/Pages/ShiftClassStudentList.aspx",
        exm | tea, "#考试与成绩", "",
        exm, "考试", "/Pages/ExamList.aspx",
        exm | tea, "成绩录入", "/Pages/InputScore.aspx", exm | lead | tea, "录入进度", "/Pages/ScoreinputProgress.aspx",
        exm, "成绩计算", "/Pages/ScoreCalculate.aspx",
        exm | lead | tea, "#成绩与报表", "",
        exm | lead | tea, "班级成绩", "/Pages/ClassScoreList.aspx", exm | lead | tea, "年级成绩", "/Pages/GradeScoreList.aspx",
        exm | lead | tea, "班级组合成绩", "/Pages/ClassCompositescoreList.aspx", exm | lead | tea, "年级组合成绩", "/Pages/GradeCompositescoreList.aspx",
        exm | lead | tea, "综合成绩", "/Pages/ComplexScoreList.aspx",
        exm | lead | tea, "学期总评", "/Pages/ClassAcademicTermScoreReport.aspx", exm | lead | tea, "学年总评", "/Pages/ClassAcademicYearScoreReport.aspx",
        exm | lead | tea, "#快速报表", "",
        exm | lead | tea, "原始分", "/Pages/QuickReports/SourceScoreReport.aspx", exm | lead | tea, "均分比值", "/Pages/QuickReports/AvgratioScoreReport.aspx",
        exm | lead | tea, "离差", "/Pages/QuickReports/DeviationScoreReport.aspx", exm | lead | tea, "等级", "/Pages/QuickReports/LevelScoreReport.aspx",
        exm | lead | tea, "百分等级", "/Pages/QuickReports/PercentileScoreReport.aspx", exm | lead | tea, "排名", "/Pages/QuickReports/RankScoreReport.aspx",
        exm | lead | tea, "标准分", "/Pages/QuickReports/SScoreReport.aspx", exm | lead | tea, "分数段分布", "/Pages/QuickReports/SiDistributionReport.aspx",
        exm | lead | tea, "百分等级分布", "/Pages/QuickReports/PercentileDistributionReport.aspx", exm | lead | tea, "成绩等级分布", "/Pages/QuickReports/ScoreDistributionReport.aspx",
        exm | lead | tea, "#分析", "",
        exm | lead | tea, "班级对比分析", "/Pages/ClassProportionAnalysis.aspx", exm | lead | tea, "组合科目对比分析", "/Pages/ExamCompositesubAnalysis.aspx",
        exm | lead | tea, "学生对比分析", "/Pages/StudentProportionAnalysis.aspx", exm | lead | tea, "班级追踪", "/Pages/ClassTrackingAnalysis.aspx",
        exm | lead | tea, "学生追踪", "/Pages/StudentTrackingAnalysis.aspx", exm | lead | tea, "学生进退步", "/Pages/StudentRankAndPercentileChangeAnalysis.aspx",
        stu, "#我的成绩", "",
        stu, "成绩查询", "/Pages/StudentScoreSearch.aspx", stu, "成绩追踪", "/Pages/StudentScoreTrackingAnalysis.aspx", stu, "组合成绩追踪", "/Pages/StudentScoreCompositeTrackingAnalysis.aspx",
        stu, "进退步", "/Pages/StudentScoreRankAndPercentileChangeAnalysis.aspx", stu, "组合进退步", "/Pages/StudentScoreCompositeRankAndPercentileChangeAnalysis.aspx",
    };
    int role = (int)Accountinfo.Roleinfo.RoleType;
    for (int i = 0; i < menu.Length; i += 3)
    {
        if (((int)menu[i] & role) == 0) continue;
        string title = (string)menu[i + 1];
        if (title.StartsWith("#")) { %><h4><%= title.Substring(1) %></h4><% }
        else { %><a href="<%= menu[i + 2] %>" target="content"><%= title %></a><% }
    }
%>
<h4>帮助</h4><a href="/Pages/Help.aspx" target="content">帮助</a><a href="/Pages/Copyright.aspx" target="content">版权</a>
</body>
</html>
