<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExamCompositesubAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.ExamCompositesubAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>组合科目对比分析</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班级对比分析（组合科目）</h3>
    考试：<select id="exam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select>
    组合科目：<select id="subject" onchange="bands()"><%= SubjectOpts %></select>
    <div>班级：<span id="classes"><%= ClassOpts %></span></div>
    <div>导出指标：<span id="kpis"></span></div>
    <input type="button" value="图表" onclick="show('/Pages/ChartPages/ExamCompositeSubjectAnalysisChart.aspx')" />
    <input type="button" value="导出" onclick="show('/Pages/IframePages/ExportExamCompositeSubjectAnalysisReport.aspx')" />
    <iframe id="view" style="width:100%;height:640px;border:0"></iframe>
    <script>
        var fixedKpis = '班级名称,科目,班主任,平均分,最高分,最低分,及格率,年级排名,超班级均分率,超年级均分率,第一批有效分,第一批有效数,第二批有效分,第二批有效数,第三批有效分,第三批有效数,高分组平均分,低分组平均分,优秀人数,优秀率,良好人数,良好率,中等人数,中等率,较差人数,较差率,极差人数,极差率,0-25人数,0-25比例,25-50人数,25-50比例,50-75人数,50-75比例,75-100人数,75-100比例'.split(',');
        // 导出指标: the fixed ones, then 人数 and 比例 of each score band of the chosen subject
        function kpis(extra) {
            $('kpis').innerHTML = '';
            fixedKpis.concat(extra).forEach(function (k) { $('kpis').innerHTML += '<label><input type="checkbox" name="kpi" value="' + k + '" checked="checked" />' + k + '</label> '; });
        }
        kpis([]);
        function bands() {
            kpis([]);
            if ($('subject').value == '') return;
            postForm('/Pages/HttpHandler/SiList.ashx', { action: 'GetExamCompositesubSi', exid: exid(), subname: $('subject').value, intype: 0 }, function (t) {
                var s = t.split('|'), p = parseArray(s[1]), extra = [];
                parseArray(s[0]).forEach(function (n, i) { extra.push(n[1], p[i][1]); });
                kpis(extra);
            });
        }
        function exid() { return $('exam').value.split('|')[0]; }
        function text(sel) { var t = sel.options[sel.selectedIndex].text; return t.indexOf('(') < 0 ? t : t.substring(0, t.lastIndexOf('(')); }
        function checkedValues(name) {
            return [].filter.call(document.getElementsByName(name), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
        }
        function load() {
            $('classes').innerHTML = ''; $('subject').innerHTML = ''; bands();
            if (exid() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exid() }, function (t) {
                parseArray(t).forEach(function (c) { $('classes').innerHTML += '<label><input type="checkbox" name="clid" value="' + c[0] + '" checked="checked" />' + c[1] + '</label> '; });
            });
            postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: exid() }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option>' + s + '</option>'; });
                bands();
            });
        }
        function show(page) {
            if (exid() == '' || $('subject').value == '' || checkedValues('clid') == '') { alert('请选择考试、科目和班级'); return; }
            $('view').src = page + '?ayid=<%= Ayinfo.Ayid %>&exid=' + exid() + '&exname=' + encodeURIComponent(text($('exam')))
                + '&subname=' + encodeURIComponent($('subject').value)
                + '&clids=' + checkedValues('clid') + '&kpi=' + encodeURIComponent(checkedValues('kpi'));
        }
    </script>
</body>
</html>
