<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ClassList.aspx.cs" Inherits="ExameAnalysis.Pages.ClassList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班级</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班级 <%= GradeName %><%= SimpleGradeName %></h3>
    年级：<select id="grade" onchange="location.href='ClassList.aspx?grade=' + this.value"><%= GrOptions %></select>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>序号</th><th>班级</th><th>班级类型</th><th>科类</th><th>班主任</th><th></th></tr></thead>
        <asp:Repeater ID="Repeater1" runat="server">
            <ItemTemplate>
                <tr><td><input type="checkbox" name="clid" value="<%# Eval("Clid") %>" /></td><td><%# Eval("Seq") %></td><td><%# Eval("Clname") %></td>
                <td><%# Eval("Ctinfo.Ctname") %></td><td><%# Eval("Major") %></td><td><%# Eval("Tcinfo.Tcname") %></td>
                <td><a href="javascript:void(0)" onclick="edit('<%# Eval("Clid") %>', '<%# Eval("Clname") %>', '<%# Eval("Ctinfo.Ctid") %>', '<%# Eval("Seq") %>', '<%# Eval("Tcinfo.Tcid") %>')">编辑</a>
                <a href="CstList.aspx?ayid=<%# Ayinfo.Ayid %>&clid=<%# Eval("Clid") %>&clname=<%# HttpUtility.UrlEncode((string)Eval("Clname")) %>&grname=<%# HttpUtility.UrlEncode(GradeName ?? "") %>">任课教师</a></td></tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <input type="button" value="删除所选" onclick="remove()" />
    <h4 id="formtitle">新增班级</h4>
    <input type="hidden" id="clid" />
    <table>
        <tr><td>班级名称：</td><td><input id="clname" /></td></tr>
        <tr><td>班级类型：</td><td><select id="ctid"><%= CtOptions %></select></td></tr>
        <tr id="majorrow"><td>科类：</td><td><select id="major"><%= ClasstypeOptions %></select></td></tr>
        <tr><td>序号：</td><td><input id="seq" size="6" /></td></tr>
        <tr id="tcrow" style="display:none"><td>班主任：</td><td><select id="tcid"><option value="">（无）</option><%= TcOpt %></select></td></tr>
        <tr><td></td><td><input type="button" value="保存" onclick="save()" /> <input type="button" value="新增" onclick="location.reload()" /></td></tr>
    </table>
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/ClassList.ashx';
        function edit(clid, clname, ctid, seq, tcid) {
            $('clid').value = clid; $('clname').value = clname; $('ctid').value = ctid; $('seq').value = seq;
            $('tcid').value = tcid == '00000000-0000-0000-0000-000000000000' ? '' : tcid;
            $('majorrow').style.display = 'none'; $('tcrow').style.display = ''; $('formtitle').innerHTML = '编辑班级 ' + clname;
        }
        function save() {
            var data = { clname: $('clname').value, ctid: $('ctid').value, seq: $('seq').value, year: '<%= Grade %>' };
            if (data.clname == '' || data.ctid == '') { $('msg').innerHTML = '请填写班级名称并选择班级类型'; return; }
            if ($('clid').value == '') { data.action = 'add'; data.major = $('major').value; }
            else { data.action = 'edit'; data.clid = $('clid').value; data.tcid = $('tcid').value; data.ayid = '<%= Ayinfo.Ayid %>'; }
            var messages = data.action == 'add' ? { 0: '已保存', 1: '添加失败' } : { 0: '已保存', 1: '本年级已有同名班级', 2: '保存失败' };
            postForm(url, data, function (text) {
                $('msg').innerHTML = messages[text] || '操作失败';
                if (text == '0') location.reload();
            });
        }
        function remove() {
            var ids = [];
            document.getElementsByName('clid').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0 || !confirm('删除所选班级？')) return;
            postForm(url, { action: 'Delete', clids: ids.join(',') }, function (text) {
                $('msg').innerHTML = { 0: '已删除', 1: '班级中有学生，不能删除', 2: '班级已参加考试，不能删除' }[text] || '删除失败';
                if (text == '0') location.reload();
            });
        }
    </script>
</body>
</html>
