<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ShiftClassStudentList.aspx.cs" Inherits="ExameAnalysis.Pages.ShiftClassStudentList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学生转班记录</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学生转班记录</h3>
    学号：<input id="stcode" size="8" /> 姓名：<input id="stname" size="8" /> <input type="button" value="查询" onclick="load(1)" />
    <a href="/Pages/StuList.aspx">转班（在学生列表中选择学生和目的班级）</a>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th>学号</th><th>姓名</th><th>学年</th><th>学期</th><th>转班时间</th><th>原年级</th><th>原班级</th><th>新年级</th><th>新班级</th><th>操作人</th><th>备注</th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><%# Eval("Stcode") %></td><td><%# Eval("Stname") %></td><td><%# Eval("Ayname") %></td><td><%# Eval("Term") %></td>
            <td><%# Eval("ShiftTime", "{0:yyyy-MM-dd HH:mm:ss}") %></td><td><%# Eval("SourceGrade") %></td><td><%# Eval("SourceClname") %></td>
            <td><%# Eval("DestinationGrade") %></td><td><%# Eval("DestinationClname") %></td><td><%# Eval("Usercode") %></td><td><%# Eval("Remark") %></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <script>
        var pageSize = <%= PageSize %>;
        function load(pageIndex) {
            postForm('/Pages/HttpHandler/StuList.ashx', { action: 'GetPagedShiftClass', pageIndex: pageIndex, pageSize: pageSize,
                stcode: $('stcode').value, stname: $('stname').value }, function (text) {
                var paged = parsePaged(text), html = '';
                paged.rows.forEach(function (r) { html += '<tr><td>' + r.join('</td><td>') + '</td></tr>'; });
                $('rows').innerHTML = html;
                pager($('pager'), pageIndex, pageSize, paged.count, load);
            });
        }
        pager($('pager'), 1, pageSize, <%= RecordCount %>, load);
    </script>
</body>
</html>
