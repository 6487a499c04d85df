<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.QuickReports.ScoreDistributionReport" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩等级分布</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>成绩等级分布</h3>
    考试：<select id="exam" onchange="loadExam()"><option value="">请选择</option><%= ExamOpts %></select>
    科目：<select id="subject" onchange="show()"><%= SubjectOpts %></select>
    <div>班级：<span id="classes"><%= ClassOpts %></span> <input type="button" value="查看" onclick="show()" /></div>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px"><thead id="head"></thead><tbody id="rows"></tbody></table>
    <script>
        function exid() { return $('exam').value.split('|')[0]; }
        function loadExam() {
            $('subject').innerHTML = $('classes').innerHTML = $('head').innerHTML = $('rows').innerHTML = '';
            if (exid() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exid() }, function (t) {
                $('classes').innerHTML = parseArray(t).map(function (r) { return '<label><input type="checkbox" name="clid" checked="checked" value="' + r[0] + '" />' + r[1] + '</label>'; }).join(' ');
                postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exid() }, function (t) {
                    parseArray(t).forEach(function (r) { $('subject').add(new Option(r[1], r[0])); });
                    show();
                });
            });
        }
        function table(head, rows, names) {
            $('head').innerHTML = '<tr><th>班级</th><th>' + head.join('</th><th>') + '</th></tr>';
            $('rows').innerHTML = rows.map(function (r, i) { return '<tr><td>' + names[i] + '</td><td>' + r.join('</td><td>') + '</td></tr>'; }).join('');
        }
        function show() {
            var clids = [];
            [].forEach.call(document.getElementsByName('clid'), function (c) { if (c.checked) clids.push(c.value); });
            if ($('subject').value == '' || clids.length == 0) return;
            postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'ExamSubjectAnalysisChart.levelkpi', ayid: '<%= Ayinfo.Ayid %>', exid: exid(), subid: $('subject').value, clids: clids.join(',') }, function (text) {
                // [班级]|[指标]|每个指标一组 [各班数值]
                var p = text.split('|').filter(function (s) { return s != ''; }).map(parseArray);
                table(p[1], p[0].map(function (c, i) { return p.slice(2).map(function (s) { return s[i]; }); }), p[0]);
            });
        }
    </script>
</body>
</html>
