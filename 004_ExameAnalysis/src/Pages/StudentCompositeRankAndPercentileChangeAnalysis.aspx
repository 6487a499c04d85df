<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentCompositeRankAndPercentileChangeAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.StudentCompositeRankAndPercentileChangeAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学生进退步分析（组合科目）</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学生进退步分析（组合科目）</h3> <a href="/Pages/StudentRankAndPercentileChangeAnalysis.aspx">单科</a>
    <div>参照考试：<select id="refexam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select>
        当前考试：<select id="curexam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select></div>
    组合科目：<select id="subject"><%= SubjectOpts %></select>
    班级：<select id="class" onchange="students()"><%= ClassOpts %></select>
    <div>学生：<span id="students"></span></div>
    分析维度：<select id="analysisdim">
        <option value="classrankprogress">班级名次进步</option><option value="graderankprogress">年级名次进步</option>
        <option value="classrankback">班级名次退步</option><option value="graderankback">年级名次退步</option>
        <option value="classpercentileprogress">班级百分等级进步</option><option value="gradepercentileprogress">年级百分等级进步</option>
        <option value="classpercentileback">班级百分等级退步</option><option value="gradepercentileback">年级百分等级退步</option>
        <option value="">全部学生</option></select>
    阈值：<input id="threshold" value="0" size="4" />
    <input type="button" value="导出" onclick="show()" />
    <iframe id="view" style="width:100%;height:200px;border:0"></iframe>
    <script>
        function exids() { return $('refexam').value + ',' + $('curexam').value; }
        // 班级和组合科目取自当前考试，学生为两次考试都参加的学生
        function load() {
            $('class').innerHTML = ''; $('subject').innerHTML = ''; $('students').innerHTML = '';
            if ($('refexam').value == '' || $('curexam').value == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: $('curexam').value }, function (t) {
                parseArray(t).forEach(function (c) { $('class').innerHTML += '<option value="' + c[0] + '">' + c[1] + '</option>'; });
                students();
            });
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: $('curexam').value }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option>' + s + '</option>'; });
            });
        }
        function students() {
            $('students').innerHTML = '';
            postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'GetExamstudentByEcids', exids: exids(), clid: $('class').value }, function (t) {
                parseArray(t).forEach(function (s) { $('students').innerHTML += '<label><input type="checkbox" name="stid" value="' + s[0] + '" checked="checked" />(' + s[1] + ')' + s[2] + '</label> '; });
            });
        }
        function show() {
            var stids = [].filter.call(document.getElementsByName('stid'), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
            if ($('subject').value == '' || stids == '') { alert('请选择两次考试、组合科目和学生'); return; }
            $('view').src = '/Pages/IframePages/ExportStudentCompositeRankAndPercentileChangeAnalysisReport.aspx?refexid=' + $('refexam').value + '&curexid=' + $('curexam').value
                + '&stids=' + stids + '&subname=' + encodeURIComponent($('subject').value)
                + '&analysisdim=' + $('analysisdim').value + '&threshold=' + encodeURIComponent($('threshold').value);
        }
    </script>
</body>
</html>
