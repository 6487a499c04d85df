<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.AmysqlTag" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考试成绩分析系统</title></head>
<body style="margin:8px">
    <b>考试成绩分析系统</b>
    &nbsp; 当前学年：<%= Ayinfo == null ? "" : Ayinfo.Ayname + " " + Ayinfo.Ayterm %>
    &nbsp; 用户：<%= Accountinfo.Userinfo.UserName ?? Accountinfo.Userinfo.UserId %>（<%= Accountinfo.Roleinfo.RoleName %>）
    &nbsp; <a href="/Pages/ChangePassword.aspx" target="content">修改密码</a>
    &nbsp; <a href="/Login.aspx" target="_top">退出</a>
</body>
</html>
