<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Util.aspx.cs" Inherits="ExameAnalysis.Util" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>配置节加密</title></head>
<body>
    <form id="form1" runat="server">
    <h3>Web.config 配置节加密与解密</h3>
    配置节名称：<asp:TextBox ID="TxtSectionName" runat="server" />
    <asp:Button ID="BtnEncrypt" runat="server" Text="加密" OnClick="BtnEncrypt_Click" />
    <asp:Button ID="BtnDecrypt" runat="server" Text="解密" OnClick="BtnDecrypt_Click" />
    <p><asp:Label ID="LblCryptMsg" runat="server" ForeColor="Red" /></p>
    </form>
</body>
</html>
