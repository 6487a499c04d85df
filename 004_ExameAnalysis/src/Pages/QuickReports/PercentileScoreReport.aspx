<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.QuickReports.PercentileScoreReport" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>百分等级报表</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>百分等级报表</h3>
    考试：<select id="exam" onchange="loadExam()"><option value="">请选择</option><%= ExamOpts %></select>
    班级：<select id="class"><%= ClassOpts %></select>
    科目：<select id="subject"><%= SubjectOpts %></select>
    <input type="button" value="导出" onclick="exportReport()" />
    <div>报表列：<span id="kpi"></span></div>
    <iframe id="dialog" frameborder="0" width="100%" height="120"></iframe>
    <script>
        var kpi = '班级名称,学号,姓名,原始分,班级百分等级,年级百分等级';
        $('kpi').innerHTML = kpi;
        function fill(id, rows) {
            $(id).innerHTML = '';
            rows.forEach(function (r) { $(id).add(new Option(r[1], r[0])); });
        }
        function text(id) { var s = $(id); return s.selectedIndex < 0 ? '' : s.options[s.selectedIndex].text; }
        function loadExam() {
            var exid = $('exam').value.split('|')[0];
            fill('class', []); fill('subject', []);
            if (exid == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exid }, function (t) { fill('class', [['', '全年级']].concat(parseArray(t))); });
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exid }, function (t) { fill('subject', parseArray(t)); });
        }
        // 选全年级时导出年级成绩单，否则导出班级成绩单
        function exportReport() {
            var exname = text('exam');
            var q = { ayid: '<%= Ayinfo.Ayid %>', year: $('exam').value.split('|')[2], exid: $('exam').value, exname: exname.substring(0, exname.lastIndexOf('(')),
                clid: $('class').value, clname: text('class'), subid: $('subject').value, subname: text('subject'), kpi: kpi };
            if (q.subid == '') { alert('请选择考试和科目'); return; }
            var p = [];
            for (var k in q) p.push(k + '=' + encodeURIComponent(q[k]));
            $('dialog').src = '/Pages/IframePages/' + (q.clid == '' ? 'ExportGradeScoreReport' : 'ExportClassScoreReport') + '.aspx?' + p.join('&');
        }
    </script>
</body>
</html>
