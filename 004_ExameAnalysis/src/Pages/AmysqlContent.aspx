<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AmysqlContent.aspx.cs" Inherits="ExameAnalysis.Pages.AmysqlContent" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>首页</title></head>
<body>
    <h3>欢迎使用考试成绩分析系统</h3>
    <iframe src="/Pages/NoticeList.aspx" style="width:100%;height:400px;border:0"></iframe>
</body>
</html>
