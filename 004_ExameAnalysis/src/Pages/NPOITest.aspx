<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NPOITest.aspx.cs" Inherits="ExameAnalysis.Pages.NPOITest" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>NPOI 测试</title></head>
<body>
    <form id="form1" runat="server">
    <h3>NPOI 测试</h3>
    <asp:Button ID="Button1" runat="server" Text="下载 test.xls" OnClick="Button1_Click" />
    </form>
</body>
</html>
