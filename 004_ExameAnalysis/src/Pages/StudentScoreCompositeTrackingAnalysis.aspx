<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentScoreCompositeTrackingAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.StudentScoreCompositeTrackingAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>组合成绩追踪</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>我的成绩追踪（组合科目）</h3>
    <div>考试（按住 Ctrl 多选）：<select id="exams" multiple="multiple" size="5" onchange="load()"><%= ExamOpts %></select></div>
    学生：<select id="stid"><%= StidOpts %></select>
    组合科目：<select id="subject"></select>
    <input type="button" value="图表" onclick="show()" />
    <iframe id="view" style="width:100%;height:400px;border:0"></iframe>
    <script>
        function exids() { return [].filter.call($('exams').options, function (o) { return o.selected; }).map(function (o) { return o.value; }).join(','); }
        // 组合科目取自所选的第一次考试
        function load() {
            $('subject').innerHTML = '';
            if (exids() == '') return;
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option>' + s + '</option>'; });
            });
        }
        function show() {
            if (exids() == '' || $('subject').value == '') { alert('请选择考试和组合科目'); return; }
            $('view').src = '/Pages/ChartPages/StudentCompositeTrackingAnalysisChart.aspx?exids=' + exids() + '&stids=' + $('stid').value
                + '&subname=' + encodeURIComponent($('subject').value);
        }
    </script>
</body>
</html>
