<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AssignTeacherAccount.aspx.cs" Inherits="ExameAnalysis.Pages.AssignTeacherAccount" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>教师账户</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>教师账户</h3>
    编号 <input id="qcode" size="8" /> 姓名 <input id="qname" size="8" /> 教育水平 <input id="qedu" size="6" />
    <select id="assignStatus"><option value="0">全部</option><option value="1">已分配</option><option value="2">未分配</option></select>
    <select id="lockStatus"><option value="0">全部</option><option value="1">未锁定</option><option value="2">已锁定</option></select>
    <input type="button" value="查询" onclick="load(1)" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th><input type="checkbox" onclick="checkAll(this.checked)" /></th><th>账号</th><th>教工编号</th><th>姓名</th><th>分配</th><th>锁定</th><th>创建日期</th><th>最后登录</th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server">
            <ItemTemplate>
                <tr><td><input type="checkbox" name="tccode" value="<%# Eval("Userinfo.UserCode") %>" /></td><td><%# Eval("Userinfo.UserId") %></td>
                <td><%# Eval("Userinfo.UserCode") %></td><td><%# Eval("Userinfo.UserName") %></td>
                <td><%# string.IsNullOrEmpty((string)Eval("Userinfo.UserId")) ? "未分配" : "已分配" %></td>
                <td><%# Eval("Userinfo.IsLockedOut") == null ? "" : (int)Eval("Userinfo.IsLockedOut") == 2 ? "已锁定" : "未锁定" %></td>
                <td><%# Eval("Userinfo.CreateDateTime", "{0:yyyy-MM-dd}") %></td><td><%# Eval("Userinfo.LastLoginDateTime", "{0:yyyy-MM-dd HH:mm:ss}") %></td></tr>
            </ItemTemplate>
        </asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <p>
        账号前缀 <input id="preaccount" size="6" />
        <select id="generatetype"><option value="1">只为未分配的教师生成</option><option value="0">重新生成（恢复默认密码并解锁）</option></select>
        <input type="button" value="生成账户" onclick="act('GenerateTeacherAccount')" />
        <input type="button" value="重置密码" onclick="act('ResetAccount')" />
        <input type="button" value="锁定" onclick="act('LockAccount')" />
        <input type="button" value="解锁" onclick="act('UnLockAccount')" />
        （默认密码 123456）
    </p>
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/TcList.ashx', pageSize = <%= PageSize %>, pageIndex = 1;
        function load(index) {
            pageIndex = index;
            postForm(url, { action: 'GetPagedAccount', pageIndex: index, pageSize: pageSize, tccode: $('qcode').value, tcname: $('qname').value,
                edulevel: $('qedu').value, assignStatus: $('assignStatus').value, lockStatus: $('lockStatus').value }, function (text) {
                var paged = parsePaged(text), html = '';
                paged.rows.forEach(function (r) {
                    html += '<tr><td><input type="checkbox" name="tccode" value="' + r[1] + '" /></td><td>' + r[0] + '</td><td>' + r[1] + '</td><td>' + r[2]
                        + '</td><td>' + r[3] + '</td><td>' + r[4] + '</td><td>' + r[5] + '</td><td>' + r[6] + '</td></tr>';
                });
                $('rows').innerHTML = html;
                pager($('pager'), index, pageSize, paged.count, load);
            });
        }
        function checkAll(on) { document.getElementsByName('tccode').forEach(function (c) { c.checked = on; }); }
        function act(action) {
            var codes = [];
            document.getElementsByName('tccode').forEach(function (c) { if (c.checked) codes.push(c.value); });
            if (codes.length == 0) { $('msg').innerHTML = '请选择教师'; return; }
            postForm(url, { action: action, tccodes: codes.join(','), generatetype: $('generatetype').value, preaccount: $('preaccount').value }, function (text) {
                $('msg').innerHTML = text == '0' ? '操作成功' : '操作失败';
                load(pageIndex);
            });
        }
        pager($('pager'), 1, pageSize, <%= RecordCount %>, load);
    </script>
</body>
</html>
