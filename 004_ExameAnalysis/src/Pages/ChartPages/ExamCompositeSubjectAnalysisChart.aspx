<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExamCompositeSubjectAnalysisChart.aspx.cs" Inherits="ExameAnalysis.Pages.ChartPages.ExamCompositeSubjectAnalysisChart" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1"><meta charset="utf-8" /><title>组合科目班级对比分析图</title><script src="/Scripts/common.js"></script></head>
<body>
<form id="form1" runat="server">
    <h4><%= Exname %> <%= Subname %> 班级对比</h4>
    指标：<select id="kpi" onchange="draw('basickpi.vkpi')"></select>
    <div id="basickpi.vkpi"></div><div id="levelkpi"></div><div id="percentilekpi"></div><div id="sikpi"></div><div id="btkpi"></div>
</form>
<script>
    '平均分,最高分,最低分,及格率,年级排名,超班级均分率,超年级均分率,第一批有效数,第二批有效数,第三批有效数,高分组平均分,低分组平均分'
        .split(',').forEach(function (k) { $('kpi').innerHTML += '<option>' + k + '</option>'; });
    var titles = { 'basickpi.vkpi': '', levelkpi: '等级', percentilekpi: '得分率四分段', sikpi: '分数段', btkpi: '最高分与高低分组' };
    // 每个系列一行、每个班级一列的表格
    function draw(kpi) {
        postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'ExamCompositeSubjectAnalysisChart.' + kpi, kpi: $('kpi').value, ayid: '<%= Ayid %>',
            exid: '<%= Exid %>', subid: '<%= Subid %>', subname: '<%= Subname %>', clids: '<%= Clids %>' }, function (text) {
            var r = text.split('|').map(function (s) { return s == '' ? [] : parseArray(s); }), names = r[1], rows = r.slice(2);
            if (kpi == 'basickpi.vkpi') { names = [$('kpi').value]; rows = [r[1]]; }
            if (kpi == 'sikpi') {
                names = r[1].map(function (n) { return n + '人数'; }).concat(r[1].map(function (n) { return n + '比例'; }));
                rows = r[2].concat(r[3]);
            }
            var h = '<h4>' + (titles[kpi] || $('kpi').value) + '</h4><table border="1" cellspacing="0" cellpadding="4"><tr><th></th>';
            r[0].forEach(function (c) { h += '<th>' + c + '</th>'; });
            rows.slice(0, names.length).forEach(function (row, i) {
                h += '</tr><tr><th>' + names[i] + '</th>';
                row.forEach(function (v) { h += '<td>' + (v == null ? '' : v) + '</td>'; });
            });
            $(kpi).innerHTML = h + '</tr></table>';
        });
    }
    for (var kpi in titles) draw(kpi);
</script>
</body>
</html>
