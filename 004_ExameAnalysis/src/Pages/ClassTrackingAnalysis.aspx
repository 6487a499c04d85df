<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.ClassTrackingAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班级追踪分析</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>班级追踪分析（单科）</h3> <a href="/Pages/ClassCompositeTrackingAnalysis.aspx">组合科目</a>
    <div>考试（按住 Ctrl 多选）：<select id="exams" multiple="multiple" size="5" onchange="load()"><%= ExamOpts %></select></div>
    科目：<select id="subject"><%= SubjectOpts %></select>
    <div>班级：<span id="classes"><%= ClassOpts %></span></div>
    <div>导出指标：<span id="kpis"></span></div>
    <input type="button" value="图表" onclick="show()" />
    文件名：<input id="filename" /> <input type="button" value="导出" onclick="exportStart()" /> <span id="msg"></span>
    <form id="export" method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="download"></form>
    <iframe name="download" style="display:none"></iframe>
    <iframe id="view" style="width:100%;height:500px;border:0"></iframe>
    <script>
        '应考人数,实考人数,缺考人数,平均分,最高分,最低分,及格率,年级排名,超班级均分率,超年级均分率,方差,标准差,差异系数,高分组平均分,低分组平均分,优秀人数,优秀率,良好人数,良好率,中等人数,中等率,较差人数,较差率,极差人数,极差率,0-25人数,0-25比例,25-50人数,25-50比例,50-75人数,50-75比例,75-100人数,75-100比例'
            .split(',').forEach(function (k) { $('kpis').innerHTML += '<label><input type="checkbox" name="kpi" value="' + k + '" />' + k + '</label> '; });
        function exids() { return [].filter.call($('exams').options, function (o) { return o.selected; }).map(function (o) { return o.value; }).join(','); }
        function checkedValues(name) {
            return [].filter.call(document.getElementsByName(name), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
        }
        // 班级和科目取自所选的第一次考试
        function load() {
            $('classes').innerHTML = ''; $('subject').innerHTML = '';
            if (exids() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (c) { $('classes').innerHTML += '<label><input type="checkbox" name="clid" value="' + c[0] + '" checked="checked" />' + c[1] + '</label> '; });
            });
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exids().split(',')[0] }, function (t) {
                parseArray(t).forEach(function (s) { $('subject').innerHTML += '<option value="' + s[0] + '">' + s[1] + '</option>'; });
            });
        }
        function args() {
            if (exids() == '' || $('subject').value == '' || checkedValues('clid') == '') { alert('请选择考试、科目和班级'); return null; }
            return { ayid: '<%= Ayinfo.Ayid %>', exids: exids(), clids: checkedValues('clid'), subid: $('subject').value, subname: $('subject').options[$('subject').selectedIndex].text };
        }
        function show() {
            var a = args(), q = [];
            if (a == null) return;
            for (var k in a) q.push(k + '=' + encodeURIComponent(a[k]));
            $('view').src = '/Pages/ChartPages/ClassTrackingAnalysisChart.aspx?' + q.join('&');
        }
        // 导出：提交到 DealExcel，再按 cacheid 向 ImportState 查询状态
        function exportStart() {
            var a = args();
            if (a == null) return;
            a.action = 'ExportClassTrackingAnalysisReport'; a.cacheid = new Date().getTime(); a.filename = $('filename').value;
            a.basickpi = '班级名称'; a.kpi = '班级名称,' + checkedValues('kpi');
            $('export').innerHTML = '';
            for (var k in a) {
                var input = document.createElement('input');
                input.type = 'hidden'; input.name = k; input.value = a[k];
                $('export').appendChild(input);
            }
            $('export').submit();
            $('msg').innerHTML = '正在导出……';
            setTimeout(function () { poll(a.cacheid); }, 1000);
        }
        function poll(cacheid) {
            postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'queryProcessing', cacheid: cacheid }, function (text) {
                var state = parseArray(text);
                $('msg').innerHTML = state[1];
                if (state[0] == 'processing') setTimeout(function () { poll(cacheid); }, 1000);
                else postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'removeCache', cacheid: cacheid }, function () { });
            });
        }
    </script>
</body>
</html>
