<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentScoreCompositeRankAndPercentileChangeAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.StudentScoreCompositeRankAndPercentileChangeAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>组合科目进退步</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>我的进退步（组合科目）</h3> <a href="/Pages/StudentScoreRankAndPercentileChangeAnalysis.aspx">单科</a>
    <div>参照考试：<select id="refexam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select>
        当前考试：<select id="curexam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select></div>
    组合科目：<select id="subject"></select>
    学生：<select id="stid"><%= StidOpts %></select>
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
        // 组合科目取自当前考试
        function load() {
            $('subject').innerHTML = '';
            if ($('refexam').value == '' || $('curexam').value == '') return;
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: $('curexam').value }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option>' + s + '</option>'; });
            });
        }
        function show() {
            if ($('subject').value == '') { alert('请选择两次考试和组合科目'); return; }
            $('view').src = '/Pages/IframePages/ExportStudentCompositeRankAndPercentileChangeAnalysisReport.aspx?refexid=' + $('refexam').value + '&curexid=' + $('curexam').value
                + '&stids=' + $('stid').value + '&subname=' + encodeURIComponent($('subject').value)
                + '&analysisdim=' + $('analysisdim').value + '&threshold=' + encodeURIComponent($('threshold').value);
        }
    </script>
</body>
</html>
