<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentScoreTrackingAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.StudentScoreTrackingAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩追踪</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>我的成绩追踪（单科）</h3>
    <div>考试（按住 Ctrl 多选）：<select id="exams" multiple="multiple" size="5" onchange="load()"><%= ExamOpts %></select></div>
    学生：<select id="stid"><%= StidOpts %></select>
    科目：<select id="subject"></select>
    <input type="button" value="图表" onclick="show()" />
    <iframe id="view" style="width:100%;height:400px;border:0"></iframe>
    <script>
        function exids() { return [].filter.call($('exams').options, function (o) { return o.selected; }).map(function (o) { return o.value; }).join(','); }
        // 科目取自所选的第一次考试
        function load() {
            $('subject').innerHTML = '';
            if (exids() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option value="' + s[0] + '">' + s[1] + '</option>'; });
            });
        }
        function show() {
            if (exids() == '' || $('subject').value == '') { alert('请选择考试和科目'); return; }
            $('view').src = '/Pages/ChartPages/StudentTrackingAnalysisChart.aspx?exids=' + exids() + '&stids=' + $('stid').value
                + '&subid=' + $('subject').value + '&subname=' + encodeURIComponent($('subject').options[$('subject').selectedIndex].text);
        }
    </script>
</body>
</html>
