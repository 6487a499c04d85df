<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Register.aspx.cs" Inherits="ExameAnalysis.Register" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>注册</title></head>
<body>
    <form id="form1" runat="server">
    <h3>注册</h3>
    <a href="/RegisterSoft.aspx">软件注册</a>
    </form>
</body>
</html>
