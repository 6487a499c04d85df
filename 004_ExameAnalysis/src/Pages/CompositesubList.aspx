<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CompositesubList.aspx.cs" Inherits="ExameAnalysis.Pages.CompositesubList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>组合科目</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3><%= Exname %>：组合科目</h3>
    <p><a href="ExamList.aspx?grade=<%= Grade %>">返回考试</a></p>
    <table border="1" cellspacing="0" cellpadding="4">
        <tr><th>组合科目</th><th>满分</th><th>包含科目</th><th></th></tr>
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
        <tr><td><%# Eval("Compositesubname") %></td><td><%# Eval("Compositefullscore") %></td><td><%# GetCompositeSubjects(Eval("Sublist")) %></td>
            <td><a href="CompositesubDetail.aspx?exid=<%# Eval("Exid") %>&compositesubname=<%# Server.UrlEncode((string)Eval("Compositesubname")) %>&compositefullscore=<%# Eval("Compositefullscore") %>">设置</a></td></tr>
        </ItemTemplate></asp:Repeater>
    </table>
    <p>名称 <input id="compositesubname" /> 满分 <input id="compositefullscore" size="5" /><br /><span onchange="sum()"><%= Chkboxes %></span>
        <input type="button" value="添加" onclick="add()" /></p>
    <div id="msg" style="color:red"></div>
    <script>
        var messages = { 0: '已添加', 1: '已有同名组合科目', 2: '添加失败' };
        function checkedSubjects() {
            return Array.prototype.filter.call(document.getElementsByName('subject'), function (c) { return c.checked; }).map(function (c) { return c.value; });
        }
        function sum() {
            $('compositefullscore').value = checkedSubjects().reduce(function (s, v) { return s + parseFloat(v.split('|')[1] || 0); }, 0);
        }
        function add() {
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'addsub', exid: '<%= Exid %>', exname: '<%= Exname %>', subject: checkedSubjects().join(','),
                compositesubname: $('compositesubname').value, compositefullscore: $('compositefullscore').value }, function (text) {
                $('msg').innerHTML = messages[text] || '添加失败';
                if (text == '0') location.reload();
            });
        }
    </script>
</body>
</html>
