<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NoticeAdd.aspx.cs" Inherits="ExameAnalysis.Pages.NoticeAdd" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>公告</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>发布公告</h3>
    标题：<input id="title" size="40" /><br />
    内容：<input id="remark" size="60" /><br />
    <input type="button" value="发布" onclick="add()" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>标题</th><th>内容</th><th>日期</th><th>发布人</th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><input type="checkbox" name="sel" value="<%# Eval("NoticeId") %>" /></td><td><%# HttpUtility.HtmlEncode(Eval("Title") + "") %></td><td><%# HttpUtility.HtmlEncode(Eval("Remark") + "") %></td><td><%# Eval("PostDate", "{0:yyyy-MM-dd}") %></td><td><%# HttpUtility.HtmlEncode(Eval("UserId") + "") %></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <input type="button" value="删除所选" onclick="del()" />
    <div id="msg" style="color:red"></div>
    <script>
        var url = '/Pages/HttpHandler/NoticeList.ashx', pageIndex = 1, pageSize = <%= PageSize %>, count = <%= RecordCount %>;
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
            postForm(url, { action: 'GetPagedNoticeList', pageIndex: i, pageSize: pageSize }, function (text) {
                $('rows').innerHTML = '';
                parseArray(text).forEach(function (r) {
                    var tr = $('rows').insertRow(-1);
                    tr.innerHTML = '<td><input type="checkbox" name="sel" /></td><td></td><td></td><td></td><td></td>';
                    tr.querySelector('input').value = r[0];
                    [1, 2, 3, 4].forEach(function (k) { tr.cells[k].textContent = r[k]; });
                });
                pager($('pager'), pageIndex, pageSize, count, go);
            });
        }
        function add() {
            if ($('title').value.trim() == '') { $('msg').innerHTML = '请填写标题'; return; }
            postForm(url, { action: 'Add', title: $('title').value, remark: $('remark').value }, done({ 0: '发布成功', 1: '发布失败' }));
        }
        function del() {
            var ids = [];
            document.getElementsByName('sel').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0 || !confirm('删除所选公告？')) return;
            postForm(url, { action: 'Delete', noticeids: ids.join(',') }, done({ 0: '删除成功', 1: '删除失败' }));
        }
        $('msg').innerHTML = decodeURIComponent(location.hash.substring(1));
        pager($('pager'), pageIndex, pageSize, count, go);
    </script>
</body>
</html>
