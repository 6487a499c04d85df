<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.T1" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>日志测试</title></head>
<body>
    <form id="form1" runat="server">
    <h3>日志测试</h3>
    </form>
</body>
</html>
