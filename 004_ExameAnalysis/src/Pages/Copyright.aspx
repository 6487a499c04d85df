<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Copyright.aspx.cs" Inherits="ExameAnalysis.Pages.Copyright" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>版权</title></head>
<body>
    <form id="form1" runat="server">
    <h3>考试成绩分析系统</h3>
    <p>版权所有。未经许可，不得复制或传播本软件。</p>
    </form>
</body>
</html>
