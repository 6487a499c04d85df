<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ClassCompositeTrackingAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.ClassCompositeTrackingAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班级追踪分析（组合科目）</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班级追踪分析（组合科目）</h3> <a href="/Pages/ClassTrackingAnalysis.aspx">单科</a>
    <div>考试（按住 Ctrl 多选）：<select id="exams" multiple="multiple" size="5" onchange="load()"><%= ExamOpts %></select></div>
    组合科目：<select id="subject"><%= SubjectOpts %></select>
    <div>班级：<span id="classes"><%= ClassOpts %></span></div>
    <div>导出指标：<span id="kpis"></span></div>
    <input type="button" value="图表" onclick="show('/Pages/ChartPages/ClassCompositeTrackingAnalysisChart.aspx')" />
    <input type="button" value="导出" onclick="show('/Pages/IframePages/ExportClassCompositeTrackingAnalysisReport.aspx')" />
    <iframe id="view" style="width:100%;height:500px;border:0"></iframe>
    <script>
        '平均分,最高分,最低分,及格率,年级排名,超班级均分率,超年级均分率,高分组平均分,低分组平均分,优秀人数,优秀率,良好人数,良好率,中等人数,中等率,较差人数,较差率,极差人数,极差率,0-25人数,0-25比例,25-50人数,25-50比例,50-75人数,50-75比例,75-100人数,75-100比例'
            .split(',').forEach(function (k) { $('kpis').innerHTML += '<label><input type="checkbox" name="kpi" value="' + k + '" />' + k + '</label> '; });
        function exids() { return [].filter.call($('exams').options, function (o) { return o.selected; }).map(function (o) { return o.value; }).join(','); }
        function checkedValues(name) {
            return [].filter.call(document.getElementsByName(name), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
        }
        // 班级和组合科目取自所选的第一次考试
        function load() {
            $('classes').innerHTML = ''; $('subject').innerHTML = '';
            if (exids() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (c) { $('classes').innerHTML += '<label><input type="checkbox" name="clid" value="' + c[0] + '" checked="checked" />' + c[1] + '</label> '; });
            });
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option>' + s + '</option>'; });
            });
        }
        function show(page) {
            if (exids() == '' || $('subject').value == '' || checkedValues('clid') == '') { alert('请选择考试、组合科目和班级'); return; }
            $('view').src = page + '?ayid=<%= Ayinfo.Ayid %>&exids=' + exids() + '&clids=' + checkedValues('clid') + '&subname=' + encodeURIComponent($('subject').value)
                + '&basickpi=' + encodeURIComponent('班级名称') + '&kpi=' + encodeURIComponent('班级名称,' + checkedValues('kpi'));
        }
    </script>
</body>
</html>
