<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CtList.aspx.cs" Inherits="ExameAnalysis.Pages.CtList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班级类型</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班级类型</h3>
    名称：<input id="ctname" /> <input type="button" value="添加" onclick="add()" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>名称</th><th></th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><input type="checkbox" name="sel" value="<%# Eval("Ctid") %>" /></td><td><%# HttpUtility.HtmlEncode(Eval("Ctname") + "") %></td><td><a href="javascript:void(0)" onclick="edit(this)">修改</a></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <input type="button" value="删除所选" onclick="del()" />
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/CtList.ashx', pageIndex = 1, pageSize = <%= PageSize %>, count = <%= RecordCount %>;
        // 成功后重新载入本页（列表和记录数）；提示放在地址的 # 后
        function done(messages) {
            return function (text) {
                var m = messages[text] || '操作失败';
                if (text != '0') { $('msg').innerHTML = m; return; }
                location.hash = m;
                location.reload();
            };
        }
        // 翻页：按第一页的样式生成各行
        function go(i) {
            pageIndex = i;
            postForm(url, { action: 'getpaged', pageIndex: i, pageSize: pageSize }, function (text) {
                $('rows').innerHTML = '';
                parseArray(text).forEach(function (r) {
                    var tr = $('rows').insertRow(-1);
                    tr.innerHTML = '<td><input type="checkbox" name="sel" /></td><td></td><td><a href="javascript:void(0)" onclick="edit(this)">修改</a></td>';
                    tr.querySelector('input').value = r[0];
                    tr.cells[1].textContent = r[1];
                });
                pager($('pager'), pageIndex, pageSize, count, go);
            });
        }
        function add() {
            if ($('ctname').value.trim() == '') { $('msg').innerHTML = '请填写名称'; return; }
            postForm(url, { action: 'add', ctname: $('ctname').value }, done({ 0: '添加成功', 1: '该名称已存在', 2: '添加失败' }));
        }
        function edit(a) {
            var tr = a.parentNode.parentNode, name = prompt('名称', tr.cells[1].textContent);
            if (name) postForm(url, { action: 'edit', ctid: tr.querySelector('input').value, ctname: name }, done({ 0: '修改成功', 1: '该名称已存在', 2: '修改失败' }));
        }
        function del() {
            var ids = [];
            document.getElementsByName('sel').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0 || !confirm('删除所选班级类型？')) return;
            postForm(url, { action: 'Delete', ctids: ids.join(',') }, done({ 0: '删除成功', 1: '所选类型已有班级使用，不能删除', 2: '删除失败', 3: '删除失败' }));
        }
        $('msg').innerHTML = decodeURIComponent(location.hash.substring(1));
        pager($('pager'), pageIndex, pageSize, count, go);
    </script>
</body>
</html>
