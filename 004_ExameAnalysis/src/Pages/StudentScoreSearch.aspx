<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.StudentScoreSearch" %>
<%  // 登录学生本人：学号即账户的 UserCode
    Entity.StuInfo student = new Entity.StuInfo();
    if (Accountinfo.Userinfo.UserCode != null) BLL.StuBLL.Instance.GetStudentByCode(Accountinfo.Userinfo.UserCode, ref student); %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩查询</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>成绩查询</h3>
    考试：<select id="exam" onchange="show()"><option value="">请选择</option><%= ExamOpts %></select>
    <div>班级：<%= ClassOpts %></div>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th>班级</th><th>科目</th><th>成绩</th><th>班级T分</th><th>班均分</th><th>年级均分</th></tr></thead>
        <tbody id="rows"></tbody>
    </table>
    <div style="margin-top:8px">历次考试成绩对照表：<select id="subject"></select> <input type="button" value="导出" onclick="exportReport()" /></div>
    <iframe id="dialog" frameborder="0" width="100%" height="120"></iframe>
    <script>
        var stid = '<%= student.Stid %>';
        function exid() { return $('exam').value.split('|')[0]; }
        // 所选考试各科成绩：每个选中的班级查一次，只列本人在该班有成绩的
        function show() {
            $('rows').innerHTML = $('subject').innerHTML = '';
            if (exid() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exid() }, function (t) {
                var subs = parseArray(t);
                subs.forEach(function (r) { $('subject').add(new Option(r[1], r[0])); });
                postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: exid() }, function (t) {
                    parseArray(t).forEach(function (n) { $('subject').add(new Option(n, '')); });
                });
                [].forEach.call(document.getElementsByName('chkClass'), function (c) {
                    if (!c.checked) return;
                    postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'GetExamSomeStudentsAllSubjectsScore', exid: exid(), clid: c.value, stids: stid,
                        subids: subs.map(function (r) { return r[0]; }).join(',') }, function (text) {
                        // [科目]|[学生]|[学生]|[[成绩]]|[[班级T分]]|班均分|[班均分]|年级均分|[年级均分]
                        var p = text.split('|');
                        if (p.length < 9) return;
                        var names = parseArray(p[0]), score = parseArray(p[3])[0], t = parseArray(p[4])[0], cavg = parseArray(p[6]), gavg = parseArray(p[8]);
                        names.forEach(function (n, i) {
                            if (score[i] == null) return;
                            $('rows').innerHTML += '<tr><td>' + c.parentNode.textContent + '</td><td>' + n + '</td><td>' + score[i] + '</td><td>' + t[i] + '</td><td>' + cavg[i] + '</td><td>' + gavg[i] + '</td></tr>';
                        });
                    });
                });
            });
        }
        // 本学年本人参加的各次考试，所选科目(或组合科目)的成绩与排名
        function exportReport() {
            var exids = [], s = $('subject');
            [].forEach.call($('exam').options, function (o) { if (o.value != '') exids.push(o.value.split('|')[0]); });
            if (s.selectedIndex < 0) { alert('请选择考试和科目'); return; }
            var q = { exids: exids.join(','), stids: stid, subid: s.value, subname: s.options[s.selectedIndex].text, basickpi: '班级名称,学号,姓名', kpi: '原始分,班级排名,年级排名' };
            var p = [];
            for (var k in q) p.push(k + '=' + encodeURIComponent(q[k]));
            $('dialog').src = '/Pages/IframePages/CustomizeReports/ExportSubjectScoreAndRankReport.aspx?' + p.join('&');
        }
    </script>
</body>
</html>
