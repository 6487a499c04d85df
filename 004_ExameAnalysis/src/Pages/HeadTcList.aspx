<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="HeadTcList.aspx.cs" Inherits="ExameAnalysis.Pages.HeadTcList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班主任</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班主任：<%= GradeName %></h3>
    <a href="?cgrade=G1">高一</a> <a href="?cgrade=G2">高二</a> <a href="?cgrade=G3">高三</a>（当前 <%= SimpleGradeName %> <%= Grade %>）
    班级类型：<select id="ctfilter" onchange="filter()"><option value="">全部</option><%= CtOptions %></select>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th>班级</th><th>班级类型</th><th>班主任</th><th>设为</th><th></th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server">
            <ItemTemplate>
                <tr data-clid="<%# Eval("Clid") %>" data-clname="<%# Eval("Clname") %>" data-ctid="<%# Eval("Ctinfo.Ctid") %>" data-seq="<%# Eval("Seq") %>" data-tcid="<%# Eval("Tcinfo.Tcid") %>">
                <td><%# Eval("Clname") %></td><td><%# Eval("Ctinfo.Ctname") %></td><td><%# Eval("Tcinfo.Tcname") %></td>
                <td><select></select></td><td><a href="javascript:void(0)" onclick="save(this.parentNode.parentNode)">保存</a></td></tr>
            </ItemTemplate>
        </asp:Repeater>
        </tbody>
    </table>
    <div id="msg" style="color:red"></div>
    <script>
        var rows = Array.prototype.slice.call($('rows').getElementsByTagName('tr'));
        // 教师下拉框：所有教师，选中当前班主任
        postForm('/Pages/HttpHandler/TcList.ashx', { action: 'GetList', tccode: '', tcname: '', edulevel: '' }, function (text) {
            var options = '<option value="">（无）</option>';
            parseArray(text).forEach(function (r) { options += '<option value="' + r[0] + '">(' + r[1] + ')' + r[2] + '</option>'; });
            rows.forEach(function (tr) {
                var select = tr.getElementsByTagName('select')[0];
                select.innerHTML = options;
                select.value = tr.getAttribute('data-tcid') == '00000000-0000-0000-0000-000000000000' ? '' : tr.getAttribute('data-tcid');
            });
        });
        function filter() {
            rows.forEach(function (tr) { tr.style.display = $('ctfilter').value == '' || $('ctfilter').value == tr.getAttribute('data-ctid') ? '' : 'none'; });
        }
        function save(tr) {
            postForm('/Pages/HttpHandler/ClassList.ashx', { action: 'edit', ayid: '<%= Ayinfo == null ? Guid.Empty : Ayinfo.Ayid %>', year: '<%= Year %>', clid: tr.getAttribute('data-clid'),
                clname: tr.getAttribute('data-clname'), ctid: tr.getAttribute('data-ctid'), seq: tr.getAttribute('data-seq'),
                tcid: tr.getElementsByTagName('select')[0].value }, function (text) {
                $('msg').innerHTML = text == '0' ? '已保存' : '保存失败';
                if (text == '0') location.reload();
            });
        }
    </script>
</body>
</html>
