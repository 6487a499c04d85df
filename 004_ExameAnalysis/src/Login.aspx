<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="ExameAnalysis.LoginTest" %>
<%@ Import Namespace="Entity" %>
<%@ Import Namespace="System.Collections.Generic" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>考试成绩分析系统 - 登录</title>
    <script src="/Scripts/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
    <h2>考试成绩分析系统</h2>
    <div id="diverr" runat="server" style="color:red"></div>
    <table>
        <tr><td>用户名：</td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
        <tr><td>密码：</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>角色：</td><td><select id="role">
            <% foreach (RoleTypeEnum r in Enum.GetValues(typeof(RoleTypeEnum))) { %>
            <option value="<%= (int)r %>"><%= Common.EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(r)[0].Desc %></option>
            <% } %>
        </select></td></tr>
        <tr><td>学年学期：</td><td><select id="ayid">
            <% AyInfo current = BLL.AyBLL.Instance.GetCurrentAyinfo();
               IList<AyInfo> others = new List<AyInfo>();
               BLL.AyBLL.Instance.GetNotCurrentAyList(ref others);
               if (current != null) others.Insert(0, current);
               foreach (AyInfo ay in others) { %>
            <option value="<%= ay.Ayid %>"><%= ay.Ayname %> <%= ay.Ayterm %></option>
            <% } %>
        </select></td></tr>
        <tr><td></td><td><asp:CheckBox ID="chkRememberMe" runat="server" Text="记住用户名" /></td></tr>
        <tr><td></td><td><asp:Button ID="LoginButton" runat="server" Text="登录" OnClick="LoginButton_Click" OnClientClick="login(); return false;" /></td></tr>
    </table>
    </form>
    <script>
        // 各角色登录后的首页
        var homes = { 1: '/Pages/DefaultToSchoolMaster.aspx', 2: '/Pages/Default.aspx', 4: '/Pages/DefaultToSchoolMaster.aspx',
            8: '/Pages/DefaultToGradeSubjectMaster.aspx', 16: '/Pages/DefaultToHeadTeacher.aspx', 32: '/Pages/DefaultToTeacher.aspx',
            64: '/Pages/DefaultToStudent.aspx', 128: '/Pages/DetfaultToExaminationMaster.aspx' };
        var messages = { 1: '该账户已被锁定，或验证时出错', 2: '用户名或密码错误' };
        var remembered = document.cookie.match(/(?:^|; )userid=([^;]*)/);
        if (remembered) { $('txtUserName').value = decodeURIComponent(remembered[1]); $('chkRememberMe').checked = true; }
        function login() {
            var userid = $('txtUserName').value, password = $('txtPassword').value, role = $('role').value;
            if (userid == '' || password == '') { $('diverr').innerHTML = '请输入用户名和密码'; return; }
            if ($('ayid').value == '') { $('diverr').innerHTML = '没有学年学期，请先设置'; return; }
            document.cookie = 'userid=' + ($('chkRememberMe').checked ? encodeURIComponent(userid) : '') + '; path=/';
            $('diverr').innerHTML = '正在登录……';
            postForm('/Pages/HttpHandler/Login.ashx', { userid: userid, password: password, role: role, ayid: $('ayid').value }, function (text) {
                if (text == '0') location.href = homes[role];
                else $('diverr').innerHTML = messages[text] || '登录失败';
            });
        }
    </script>
</body>
</html>
