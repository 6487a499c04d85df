<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExamsubList.aspx.cs" Inherits="ExameAnalysis.Pages.ExamsubList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考试科目</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3><%= Exname %>：考试科目</h3>
    <p><a href="ExamList.aspx?grade=<%= Grade %>">返回考试</a> <a href="CompositesubList.aspx?exid=<%= Exid %>&exname=<%= Server.UrlEncode(Exname) %>&egrade=<%= Grade %>">组合科目</a></p>
    <table border="1" cellspacing="0" cellpadding="4">
        <tr><th>科目</th><th>满分</th><th>录入方式</th><th>按小题录入</th><th>录入人员</th><th>考试日期</th><th></th></tr>
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
        <tr><td><%# Eval("Subinfo.Subname") %></td><td><%# Eval("Fullscore") %></td><td><%# GetInputtype(Eval("Inputtype")) %></td>
            <td><%# IsInputQuestion(Eval("Inputtype")) %></td><td><%# GetInputuser(Eval("Inputuser")) %></td><td><%# Eval("Exdate", "{0:yyyy-MM-dd}") %></td>
            <td><a href="ExamsubDetail.aspx?exid=<%# Eval("Examinfo.Exid") %>&subid=<%# Eval("Subinfo.Subid") %>&fullscore=<%# Eval("Fullscore") %>&subname=<%# Server.UrlEncode((string)Eval("Subinfo.Subname")) %>">设置</a></td></tr>
        </ItemTemplate></asp:Repeater>
    </table>
    <p>添加科目：<select id="subid" onchange="$('fullscore').value = this.options[this.selectedIndex].title"><%= SubOpts %></select>
        满分 <input id="fullscore" size="5" /> <input type="button" value="添加" onclick="add()" /></p>
    <div id="msg" style="color:red"></div>
    <script>
        var messages = { 0: '已添加', 1: '该科目已在本次考试中', 2: '添加失败' };
        if ($('subid').options.length > 0) $('fullscore').value = $('subid').options[0].title;
        function add() {
            var sel = $('subid');
            if (sel.selectedIndex < 0) return;
            postForm('/Pages/HttpHandler/ExamsubList.ashx', { action: 'addsub', exid: '<%= Exid %>', exname: '<%= Exname %>', subid: sel.value,
                subname: sel.options[sel.selectedIndex].text, fullscore: $('fullscore').value }, function (text) {
                $('msg').innerHTML = messages[text] || '添加失败';
                if (text == '0') location.reload();
            });
        }
    </script>
</body>
</html>
