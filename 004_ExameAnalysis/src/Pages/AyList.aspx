<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.AyList1" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学年学期</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学年学期</h3>
    学年：<input id="ayyear" size="6" /> 名称：<input id="ayname" placeholder="如 2026-2027学年" />
    学期：<select id="ayterm"><option>上学期</option><option>下学期</option></select>
    <label><input type="checkbox" id="isupgrade" />同时升级</label>
    <input type="button" value="添加" onclick="add()" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>学年</th><th>名称</th><th>学期</th><th>当前</th><th></th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><input type="checkbox" name="sel" value="<%# Eval("Ayid") %>" /></td><td><%# Eval("Ayyear") %></td><td><%# HttpUtility.HtmlEncode(Eval("Ayname") + "") %></td><td><%# HttpUtility.HtmlEncode(Eval("Ayterm") + "") %></td><td><%# Eval("Iscurrent").Equals(1) ? "是" : "" %></td><td><a href="javascript:void(0)" onclick="rename(this)">改名</a> <a href="javascript:void(0)" onclick="setCurrent(this)">设为当前</a></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <input type="button" value="删除所选" onclick="del()" />
    &nbsp; 参考学年：<select id="referenceayid"><%= ReferenceOpts %></select> <input type="button" value="升级到当前学年" onclick="upgrade()" />
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/AyList.ashx', pageIndex = 1, pageSize = <%= PageSize %>, count = <%= RecordCount %>;
        // 成功后重新载入本页（列表、记录数和参考学年）和顶部的当前学年；提示放在地址的 # 后
        function done(messages) {
            return function (text) {
                var m = messages[text] || '操作失败';
                if (text != '0') { $('msg').innerHTML = m; return; }
                if (top.tag) top.tag.location.reload();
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
                    tr.innerHTML = '<td><input type="checkbox" name="sel" /></td><td></td><td></td><td></td><td></td><td><a href="javascript:void(0)" onclick="rename(this)">改名</a>'
                        + ' <a href="javascript:void(0)" onclick="setCurrent(this)">设为当前</a></td>';
                    tr.querySelector('input').value = r[0];
                    [1, 2, 3].forEach(function (k) { tr.cells[k].textContent = r[k]; });
                    tr.cells[4].textContent = r[4] == '1' ? '是' : '';
                });
                pager($('pager'), pageIndex, pageSize, count, go);
            });
        }
        function add() {
            postForm(url, { action: 'add', ayyear: $('ayyear').value, ayname: $('ayname').value, ayterm: $('ayterm').value,
                isupgrade: $('isupgrade').checked ? '1' : '0' }, done({ 0: '添加成功', 1: '该学年学期已存在', 2: '添加失败，请填写学年（数字）和名称' }));
        }
        // 修改当前学年时 iscurrent 为 1，处理程序随之刷新缓存的当前学年
        function edit(tr, ayname, iscurrent) {
            postForm(url, { action: 'edit', ayid: tr.querySelector('input').value, ayname: ayname, iscurrent: iscurrent },
                done({ 0: '修改成功', 1: '修改失败' }));
        }
        function rename(a) {
            var tr = a.parentNode.parentNode, name = prompt('名称', tr.cells[2].textContent);
            if (name) edit(tr, name, tr.cells[4].textContent == '是' ? 1 : 0);
        }
        function setCurrent(a) {
            var tr = a.parentNode.parentNode;
            edit(tr, tr.cells[2].textContent, 1);
        }
        function del() {
            var ids = [];
            document.getElementsByName('sel').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0 || !confirm('删除所选学年（当前学年不会删除）？')) return;
            postForm(url, { action: 'Delete', ayids: ids.join(',') }, done({ 0: '删除成功', 1: '所选学年已有考试，不能删除', 2: '删除失败' }));
        }
        function upgrade() {
            if ($('referenceayid').value == '') return;
            postForm(url, { action: 'Upgrade', referenceayid: $('referenceayid').value },
                done({ 0: '升级成功', 1: '当前学年不唯一', 2: '参考学年不能是当前学年', 3: '升级失败' }));
        }
        $('msg').innerHTML = decodeURIComponent(location.hash.substring(1));
        pager($('pager'), pageIndex, pageSize, count, go);
    </script>
</body>
</html>
