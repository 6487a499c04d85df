<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AssignStudentAccount.aspx.cs" Inherits="ExameAnalysis.Pages.AssignStudentAccount" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学生账户</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学生账户 - <%= GradeName %></h3>
    年级：<select id="grade" onchange="location.href='?grade='+this.value"><%= GrOptions %></select>
    班级：<select id="clid" onchange="load(1)"><option value="">全部班级</option><%= ClassOpt %></select>
    分配：<select id="assignStatus" onchange="load(1)"><option value="0">全部</option><option value="1">已分配</option><option value="2">未分配</option></select>
    锁定：<select id="lockStatus" onchange="load(1)"><option value="0">全部</option><option value="1">未锁定</option><option value="2">已锁定</option></select>
    学号：<input id="stcode" size="8" /> 姓名：<input id="stname" size="8" /> <input type="button" value="查询" onclick="load(1)" />
    <div style="margin-top:8px">账号前缀：<input id="preaccount" size="6" />
        <select id="generatetype"><option value="1">为没有账户的学生生成</option><option value="0">删除后重新生成</option></select>
        <input type="button" value="生成账户" onclick="account('GenerateAccount')" /> <input type="button" value="重设密码" onclick="account('ResetAccount')" />
        <input type="button" value="锁定" onclick="account('LockAccount')" /> <input type="button" value="解锁" onclick="account('UnLockAccount')" /> <span id="msg"></span></div>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>账号</th><th>学号</th><th>姓名</th><th>分配</th><th>锁定</th><th>创建日期</th><th>最后登录</th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><input type="checkbox" name="sel" value="<%# Eval("Userinfo.UserCode") %>" /></td><td><%# Eval("Userinfo.UserId") %></td><td><%# Eval("Userinfo.UserCode") %></td><td><%# Eval("Userinfo.UserName") %></td>
            <td><%# string.IsNullOrWhiteSpace((string)Eval("Userinfo.UserId")) ? "未分配" : "已分配" %></td>
            <td><%# Equals(Eval("Userinfo.IsLockedOut"), 1) ? "未锁定" : Equals(Eval("Userinfo.IsLockedOut"), 2) ? "已锁定" : "" %></td>
            <td><%# Eval("Userinfo.CreateDateTime", "{0:yyyy-MM-dd}") %></td><td><%# Eval("Userinfo.LastLoginDateTime", "{0:yyyy-MM-dd HH:mm:ss}") %></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <script>
        var pageSize = <%= PageSize %>;
        function load(pageIndex) {
            postForm('/Pages/HttpHandler/StuList.ashx', { action: 'GetPagedAccount', pageIndex: pageIndex, pageSize: pageSize, grade: '<%= Grade %>',
                clid: $('clid').value, assignStatus: $('assignStatus').value, lockStatus: $('lockStatus').value,
                stcode: $('stcode').value, stname: $('stname').value }, function (text) {
                var paged = parsePaged(text), html = '';
                paged.rows.forEach(function (r) { html += '<tr><td><input type="checkbox" name="sel" value="' + r[1] + '" /></td><td>' + r.join('</td><td>') + '</td></tr>'; });
                $('rows').innerHTML = html;
                pager($('pager'), pageIndex, pageSize, paged.count, load);
            });
        }
        // 所选学生的帐户：生成时使用默认密码
        function account(action) {
            var codes = [];
            document.getElementsByName('sel').forEach(function (c) { if (c.checked) codes.push(c.value); });
            if (codes.length == 0) { $('msg').innerHTML = '请选择学生'; return; }
            postForm('/Pages/HttpHandler/StuList.ashx', { action: action, stcodes: codes.join(','), generatetype: $('generatetype').value,
                preaccount: $('preaccount').value }, function (text) {
                $('msg').innerHTML = text == '0' ? '操作成功' : '操作失败';
                load(1);
            });
        }
        pager($('pager'), 1, pageSize, <%= RecordCount %>, load);
    </script>
</body>
</html>
