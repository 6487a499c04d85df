<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Help.aspx.cs" Inherits="ExameAnalysis.Pages.Help" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>帮助</title></head>
<body>
    <form id="form1" runat="server">
    <h3>帮助</h3>
    <p>左侧菜单按登录角色列出可用的功能。系统管理员先在“系统设置”中设置学校类型、学年学期、班级类型和学科，
    再维护教师、班级和学生；考务管理人员建立考试、录入并计算成绩；各角色在“成绩与报表”和“分析”中查看结果。</p>
    </form>
</body>
</html>
