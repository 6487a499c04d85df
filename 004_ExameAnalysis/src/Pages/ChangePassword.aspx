<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="ExameAnalysis.Pages.ChangePassword" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>修改密码</title><script src="/Scripts/common.js"></script></head>
<body>
    <form id="form1" runat="server">
    <h3>修改密码</h3>
    <table>
        <tr><td>原密码：</td><td><input type="password" id="sourcePassword" /></td></tr>
        <tr><td>新密码：</td><td><input type="password" id="password1" /></td></tr>
        <tr><td>确认新密码：</td><td><input type="password" id="password2" /></td></tr>
        <tr><td></td><td><input type="button" value="修改" onclick="change()" /></td></tr>
    </table>
    <div id="msg" style="color:red"></div>
    </form>
    <script>
        var messages = { 0: '密码已修改，请重新登录', 1: '请填写所有密码', 2: '两次输入的新密码不一致', 3: '原密码错误', 4: '修改失败' };
        function change() {
            postForm('/Pages/HttpHandler/Account.ashx', { action: 'ChangePassword', sourcePassword: $('sourcePassword').value,
                password1: $('password1').value, password2: $('password2').value }, function (text) {
                $('msg').innerHTML = messages[text] || '修改失败';
                if (text == '0') setTimeout(function () { top.location.href = '/Login.aspx'; }, 1500);
            });
        }
    </script>
</body>
</html>
