<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Setup.aspx.cs" Inherits="ExameAnalysis.Setup" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>学校类型</title><script src="/Scripts/common.js"></script></head>
<body>
    <form id="form1" runat="server">
    <h3>学校类型</h3>
    <select id="strategy">
        <option value="BLL.Grade4ElementarySchool5Year">小学（五年制）</option>
        <option value="BLL.Grade4ElementarySchool6Year">小学（六年制）</option>
        <option value="BLL.Grade4JuniorSchool3Year">初中（三年制）</option>
        <option value="BLL.Grade4JuniorSchool4Year">初中（四年制）</option>
        <option value="BLL.Grade4SeniorSchool3Year">高中（三年制）</option>
    </select>
    <input type="button" value="保存" onclick="save()" />
    <p>年级：<% foreach (Entity.GradeInfo g in BLL.GradeBLL.Instance.Generate(2014)) { %><%= g.GradeName %> <% } %></p>
    <div id="msg" style="color:red"></div>
    </form>
    <script>
        $('strategy').value = '<%= System.Configuration.ConfigurationManager.AppSettings["GradeStrategyClass"] %>';
        function save() {
            if (!confirm('保存后系统将重新启动，需要重新登录。继续？')) return;
            postForm('/Pages/HttpHandler/Setup.ashx', { action: 'SetSchoolType', strategy: $('strategy').value }, function (text) {
                $('msg').innerHTML = text == '0' ? '设置成功，请重新登录' : '设置失败';
                if (text == '0') setTimeout(function () { top.location.href = '/Login.aspx'; }, 1500);
            });
        }
    </script>
</body>
</html>
