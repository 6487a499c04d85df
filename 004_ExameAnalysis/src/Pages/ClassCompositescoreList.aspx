<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ClassCompositescoreList.aspx.cs" Inherits="ExameAnalysis.Pages.ClassCompositescoreList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班级组合科目成绩</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班级组合科目成绩</h3>
    考试：<select id="exam" onchange="loadExam()"><option value="">请选择</option><%= ExamOpts %></select>
    班级：<select id="class"><%= ClassOpts %></select>
    组合科目：<select id="subject"><%= SubjectOpts %></select>
    <div id="kpis" style="margin:8px 0"></div>
    <input type="button" value="导出成绩单" onclick="exportReport()" />
    <iframe id="dialog" frameborder="0" width="100%" height="120"></iframe>
    <script>
        '班级名称,学号,姓名,性别,科目,原始分,等级,班离差,班级标准分,班级T分,班级百分等级,班级排名,班级均分比值,校离差,年级标准分,年级T分,年级百分等级,年级排名,年级均分比值'.split(',').forEach(function (k) {
            $('kpis').innerHTML += '<label><input type="checkbox" name="kpi" checked="checked" value="' + k + '" />' + k + '</label> ';
        });
        function fill(id, rows) {
            $(id).innerHTML = '';
            rows.forEach(function (r) { $(id).add(new Option(r[1], r[0])); });
        }
        function text(id) { var s = $(id); return s.selectedIndex < 0 ? '' : s.options[s.selectedIndex].text; }
        function loadExam() {
            var exid = $('exam').value.split('|')[0];
            fill('class', []); fill('subject', []);
            if (exid == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exid }, function (t) { fill('class', parseArray(t)); });
            // 组合科目只有名称
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: exid }, function (t) {
                fill('subject', parseArray(t).map(function (n) { return [n, n]; }));
            });
        }
        function exportReport() {
            var exname = text('exam'), kpi = [];
            [].forEach.call(document.getElementsByName('kpi'), function (c) { if (c.checked) kpi.push(c.value); });
            var q = { ayid: '<%= Ayinfo.Ayid %>', year: $('exam').value.split('|')[2], exid: $('exam').value, exname: exname.substring(0, exname.lastIndexOf('(')),
                clid: $('class').value, clname: text('class'), subname: $('subject').value, kpi: kpi.join(',') };
            if (q.clid == '' || q.subname == '') { alert('请选择考试、班级和组合科目'); return; }
            var p = [];
            for (var k in q) p.push(k + '=' + encodeURIComponent(q[k]));
            $('dialog').src = '/Pages/IframePages/ExportClassCompositeScoreReport.aspx?' + p.join('&');
        }
    </script>
</body>
</html>
