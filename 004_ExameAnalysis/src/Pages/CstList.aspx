<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CstList.aspx.cs" Inherits="ExameAnalysis.Pages.CstList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>任课教师</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>任课教师：<%= Ayname %> <%= Grname %> <%= Clname %></h3>
    <table border="1" cellspacing="0" cellpadding="4">
        <thead><tr><th></th><th>科目</th><th>任课教师</th></tr></thead>
        <asp:Repeater ID="Repeater1" runat="server">
            <ItemTemplate>
                <tr><td><input type="checkbox" name="cstid" value="<%# Eval("Cstid") %>" /></td><td><%# Eval("Subinfo.Subname") %></td>
                <td>(<%# Eval("Tcinfo.Tccode") %>)<%# Eval("Tcinfo.Tcname") %></td></tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <input type="button" value="删除所选" onclick="remove()" />
    <p>科目 <select id="subid"><%= SubOpt %></select> 教师 <select id="tcid"><%= TcOpt %></select> <input type="button" value="安排" onclick="add()" /></p>
    <div id="msg" style="color:red"></div>
    <a href="ClassList.aspx">返回班级</a>
    <script>
        var url = '/Pages/HttpHandler/CstList.ashx', ayid = '<%= Ayid %>', clid = '<%= Clid %>';
        function add() {
            if (clid == '') { $('msg').innerHTML = '请从班级列表进入'; return; }
            postForm(url, { action: 'add', data: ayid + '|' + clid + '|' + $('subid').value + '|' + $('tcid').value }, function (text) {
                $('msg').innerHTML = text == '0' ? '已保存' : '保存失败';
                if (text == '0') location.reload();
            });
        }
        function remove() {
            var ids = [];
            document.getElementsByName('cstid').forEach(function (c) { if (c.checked) ids.push(c.value); });
            if (ids.length == 0) return;
            postForm(url, { action: 'delete', data: ids.join('$') }, function (text) {
                $('msg').innerHTML = text == '0' ? '已删除' : '删除失败';
                if (text == '0') location.reload();
            });
        }
    </script>
</body>
</html>
