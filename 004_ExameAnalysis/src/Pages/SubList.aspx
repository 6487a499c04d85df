<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SubList.aspx.cs" Inherits="ExameAnalysis.Pages.SubList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学科</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学科</h3>
    名称：<input id="subname" /> 满分：<input id="fullscore" size="6" /> <input type="button" value="添加" onclick="add()" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>名称</th><th>满分</th><th></th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><input type="checkbox" name="sel" value="<%# Eval("Subid") %>" /></td><td><%# HttpUtility.HtmlEncode(Eval("Subname") + "") %></td><td><%# Eval("Fullscore") %></td><td><a href="javascript:void(0)" onclick="edit(this)">修改</a></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <input type="button" value="删除所选" onclick="del()" />
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/SubList.ashx', pageIndex = 1, pageSize = <%= PageSize %>, count = <%= RecordCount %>;
        var saveMessages = { 0: '保存成功', 1: '该学科名称已存在', 2: '保存失败，请填写名称和满分（数字）' };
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
                var paged = parsePaged(text);
                count = paged.count;
                $('rows').innerHTML = '';
                paged.rows.forEach(function (r) {
                    var tr = $('rows').insertRow(-1);
                    tr.innerHTML = '<td><input type="checkbox" name="sel" /></td><td></td><td></td><td><a href="javascript:void(0)" onclick="edit(this)">修改</a></td>';
                    tr.querySelector('input').value = r[0];
                    tr.cells[1].textContent = r[1];
                    tr.cells[2].textContent = r[2];
                });
                pager($('pager'), pageIndex, pageSize, count, go);
            });
        }
        function add() {
            postForm(url, { action: 'add', subname: $('subname').value, fullscore: $('fullscore').value }, done(saveMessages));
        }
        function edit(a) {
            var tr = a.parentNode.parentNode, name = prompt('名称', tr.cells[1].textContent), fullscore = name && prompt('满分', tr.cells[2].textContent);
            if (fullscore) postForm(url, { action: 'edit', subid: tr.querySelector('input').value, subname: name, fullscore: fullscore }, done(saveMessages));
        }
        function del() {
            var ids = [];
            document.getElementsByName('sel').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0 || !confirm('删除所选学科？')) return;
            postForm(url, { action: 'Delete', subids: ids.join(',') }, done({ 0: '删除成功', 1: '所选学科已用于考试或组合科目，不能删除',
                2: '已为班级安排了所选学科的任课教师，不能删除', 3: '删除失败' }));
        }
        $('msg').innerHTML = decodeURIComponent(location.hash.substring(1));
        pager($('pager'), pageIndex, pageSize, count, go);
    </script>
</body>
</html>
