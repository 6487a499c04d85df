<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TcList.aspx.cs" Inherits="ExameAnalysis.Pages.TcList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>教师</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>教师</h3>
    编号 <input id="qcode" size="8" /> 姓名 <input id="qname" size="8" /> 教育水平 <input id="qedu" size="6" />
    <input type="button" value="查询" onclick="load(1)" />
    <a href="/Pages/ImportTeacher.aspx">导入教师</a>
    <a href="javascript:void(0)" onclick="location.href='/Pages/IframePages/ExportTeacher.aspx?edulevel=' + encodeURIComponent($('qedu').value)">导出教师</a>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>教工编号</th><th>姓名</th><th>生日</th><th>教育水平</th><th>状态</th><th>序号</th><th></th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server">
            <ItemTemplate>
                <tr><td><input type="checkbox" name="tcid" value="<%# Eval("Tcid") %>" /></td><td><%# Eval("Tccode") %></td><td><%# Eval("Tcname") %></td>
                <td><%# Eval("Birthday", "{0:yyyy-MM-dd}") %></td><td><%# Eval("Edulevel") %></td><td><%# (int)Eval("Status") == 0 ? "在岗" : "离岗" %></td>
                <td><%# Eval("Seq") %></td><td><a href="javascript:void(0)" onclick="edit('<%# Eval("Tcid") %>', '<%# Eval("Tccode") %>')">编辑</a></td></tr>
            </ItemTemplate>
        </asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <input type="button" value="删除所选" onclick="remove()" />
    <h4 id="formtitle">新增教师</h4>
    <input type="hidden" id="tcid" />
    <table>
        <tr><td>教工编号：</td><td><input id="tccode" /></td></tr>
        <tr><td>姓名：</td><td><input id="tcname" /></td></tr>
        <tr><td>生日：</td><td><input id="birthday" placeholder="yyyy-MM-dd" /></td></tr>
        <tr><td>教育水平：</td><td><select id="edulevel"><option>专科</option><option selected="selected">本科</option><option>硕士</option><option>博士</option><option>博士后</option></select></td></tr>
        <tr><td>状态：</td><td><select id="status"><option value="0">在岗</option><option value="1">离岗</option></select></td></tr>
        <tr><td>序号：</td><td><input id="seq" size="6" /></td></tr>
        <tr><td>备注：</td><td><input id="remark" /></td></tr>
        <tr><td></td><td><input type="button" value="保存" onclick="save()" /> <input type="button" value="新增" onclick="clearForm()" /></td></tr>
    </table>
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/TcList.ashx', pageSize = <%= PageSize %>, pageIndex = 1;
        var fields = ['tccode', 'tcname', 'birthday', 'edulevel', 'status', 'seq', 'remark'];
        function filter(data) { data.tccode = $('qcode').value; data.tcname = $('qname').value; data.edulevel = $('qedu').value; return data; }
        function load(index) {
            pageIndex = index;
            postForm(url, filter({ action: 'getpaged', pageIndex: index, pageSize: pageSize }), function (text) {
                var paged = parsePaged(text), html = '';
                paged.rows.forEach(function (r) {
                    html += '<tr><td><input type="checkbox" name="tcid" value="' + r[0] + '" /></td><td>' + r[1] + '</td><td>' + r[2] + '</td><td>' + r[3]
                        + '</td><td>' + r[4] + '</td><td>' + r[5] + '</td><td>' + r[6] + '</td><td><a href="javascript:void(0)" onclick="edit(\'' + r[0] + '\', \'' + r[1] + '\')">编辑</a></td></tr>';
                });
                $('rows').innerHTML = html;
                pager($('pager'), index, pageSize, paged.count, load);
            });
        }
        // 按编号取该教师的最新资料填入表单
        function edit(tcid, tccode) {
            postForm(url, { action: 'GetList', tccode: tccode, tcname: '', edulevel: '' }, function (text) {
                parseArray(text).forEach(function (r) {
                    if (r[0] != tcid) return;
                    $('tcid').value = r[0]; $('tccode').value = r[1]; $('tcname').value = r[2]; $('birthday').value = r[3];
                    $('edulevel').value = r[4]; $('status').value = r[5] == '在岗' ? '0' : '1'; $('seq').value = r[6]; $('remark').value = '';
                    $('tccode').disabled = true; $('formtitle').innerHTML = '编辑教师 ' + r[1];
                });
            });
        }
        function clearForm() {
            fields.forEach(function (f) { if (f != 'edulevel' && f != 'status') $(f).value = ''; });
            $('tcid').value = ''; $('tccode').disabled = false; $('formtitle').innerHTML = '新增教师';
        }
        function save() {
            var data = { action: $('tcid').value == '' ? 'add' : 'edit', tcid: $('tcid').value };
            fields.forEach(function (f) { data[f] = $(f).value; });
            if (data.tccode == '' || data.tcname == '') { $('msg').innerHTML = '请填写教工编号和姓名'; return; }
            var messages = data.action == 'add' ? { 0: '已添加', 1: '教工编号已存在', 2: '添加失败' } : { 0: '已保存', 1: '保存失败', 2: '保存失败' };
            postForm(url, data, function (text) {
                $('msg').innerHTML = messages[text] || '操作失败';
                if (text == '0') { clearForm(); load(pageIndex); }
            });
        }
        function remove() {
            var ids = [];
            document.getElementsByName('tcid').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0 || !confirm('删除所选教师？')) return;
            postForm(url, { action: 'Delete', tcids: ids.join(',') }, function (text) {
                $('msg').innerHTML = { 0: '已删除', 1: '所选教师已安排班主任或任课，不能删除', 2: '删除失败' }[text] || '删除失败';
                load(pageIndex);
            });
        }
        pager($('pager'), 1, pageSize, <%= RecordCount %>, load);
    </script>
</body>
</html>
