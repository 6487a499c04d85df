<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentTrackingAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.StudentTrackingAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学生追踪分析</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学生追踪分析（单科）</h3> <a href="/Pages/StudentCompositeTrackingAnalysis.aspx">组合科目</a>
    <div>考试（按住 Ctrl 多选）：<select id="exams" multiple="multiple" size="5" onchange="load()"><%= ExamOpts %></select></div>
    科目：<select id="subject"><%= SubjectOpts %></select>
    班级：<select id="class" onchange="students()"><%= ClassOpts %></select>
    <div>学生：<span id="students"></span></div>
    <div>导出指标：<span id="kpis"></span></div>
    <input type="button" value="图表" onclick="show('/Pages/ChartPages/StudentTrackingAnalysisChart.aspx')" />
    <input type="button" value="导出" onclick="show('/Pages/IframePages/ExportStudentTrackingAnalysisReport.aspx')" />
    <iframe id="view" style="width:100%;height:500px;border:0"></iframe>
    <script>
        '是否参考,原始分,等级,班离差,班级标准分,班级T分,班级百分等级,班级排名,班级均分比值,校离差,年级标准分,年级T分,年级百分等级,年级排名,年级均分比值'
            .split(',').forEach(function (k) { $('kpis').innerHTML += '<label><input type="checkbox" name="kpi" value="' + k + '" />' + k + '</label> '; });
        function exids() { return [].filter.call($('exams').options, function (o) { return o.selected; }).map(function (o) { return o.value; }).join(','); }
        function checkedValues(name) {
            return [].filter.call(document.getElementsByName(name), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
        }
        // 班级和科目取自所选的第一次考试，学生为参加所选考试的学生
        function load() {
            $('class').innerHTML = ''; $('subject').innerHTML = ''; $('students').innerHTML = '';
            if (exids() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (c) { $('class').innerHTML += '<option value="' + c[0] + '">' + c[1] + '</option>'; });
                students();
            });
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option value="' + s[0] + '">' + s[1] + '</option>'; });
            });
        }
        function students() {
            $('students').innerHTML = '';
            postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'GetExamstudentByEcids', exids: exids(), clid: $('class').value }, function (t) {
                parseArray(t).forEach(function (s) { $('students').innerHTML += '<label><input type="checkbox" name="stid" value="' + s[0] + '" />(' + s[1] + ')' + s[2] + '</label> '; });
            });
        }
        function show(page) {
            if (exids() == '' || $('subject').value == '' || checkedValues('stid') == '') { alert('请选择考试、科目和学生'); return; }
            $('view').src = page + '?exids=' + exids() + '&stids=' + checkedValues('stid') + '&subid=' + $('subject').value
                + '&subname=' + encodeURIComponent($('subject').options[$('subject').selectedIndex].text)
                + '&basickpi=' + encodeURIComponent('班级名称,学号,姓名') + '&kpi=' + encodeURIComponent('班级名称,学号,姓名,' + checkedValues('kpi'));
        }
    </script>
</body>
</html>
