<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Register.2.aspx.cs" Inherits="ExameAnalysis.RegisterSoft" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>软件注册</title></head>
<body>
    <form id="form1" runat="server">
    <h3>软件注册</h3>
    <table>
        <tr><td>机器码：</td><td><asp:TextBox ID="TxtMNum" runat="server" ReadOnly="true" Columns="30" /></td></tr>
        <tr><td>注册码：</td><td><asp:TextBox ID="TxtRNum" runat="server" Columns="30" /></td></tr>
        <tr><td></td><td><asp:Button ID="BtnRegister" runat="server" Text="注册" OnClick="BtnRegister_Click" /></td></tr>
    </table>
    <asp:Label ID="LblRegMsg" runat="server" />
    </form>
</body>
</html>
