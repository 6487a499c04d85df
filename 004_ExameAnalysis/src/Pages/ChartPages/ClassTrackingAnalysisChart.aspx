<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ClassTrackingAnalysisChart.aspx.cs" Inherits="ExameAnalysis.Pages.ChartPages.ClassTrackingAnalysisChart" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1"><meta charset="utf-8" /><title>班级追踪分析图</title><script src="/Scripts/common.js"></script></head>
<body>
<form id="form1" runat="server">
    <h4><%= Subname %> 班级追踪</h4>
    指标：<select id="kpi" onchange="draw()"></select>
    <div id="chart"></div>
</form>
<script>
    '平均分,最高分,最低分,及格率,年级排名,超班级均分率,超年级均分率,高分组平均分,低分组平均分,优秀率,良好率,中等率,较差率,极差率,标准差,差异系数'
        .split(',').forEach(function (k) { $('kpi').innerHTML += '<option>' + k + '</option>'; });
    // 每个班级一行、每次考试（日期）一列
    function draw() {
        postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'ClassTrackingAnalysisChart.kpi', kpi: $('kpi').value, ayid: '<%= Ayid %>',
            exids: '<%= Exids %>', clids: '<%= Clids %>', subid: '<%= Subid %>' }, function (text) {
            var r = text.split('|').map(parseArray);
            var h = '<table border="1" cellspacing="0" cellpadding="4"><tr><th>' + $('kpi').value + '</th>';
            r[0].forEach(function (d) { h += '<th>' + d + '</th>'; });
            r[2].forEach(function (row, i) {
                h += '</tr><tr><th>' + r[1][i] + '</th>';
                row.forEach(function (v) { h += '<td>' + (v == null ? '' : v) + '</td>'; });
            });
            $('chart').innerHTML = h + '</tr></table>';
        });
    }
    draw();
</script>
</body>
</html>
