<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Error.aspx.cs" Inherits="ExameAnalysis.Error" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>出错了</title></head>
<body>
    <form id="form1" runat="server">
    <h3>出错了</h3>
    <p style="color:red"><%: ErrorMsg %></p>
    <a href="/Login.aspx" target="_top">返回登录</a>
    </form>
</body>
</html>
