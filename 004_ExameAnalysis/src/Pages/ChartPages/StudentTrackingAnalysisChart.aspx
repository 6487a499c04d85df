<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentTrackingAnalysisChart.aspx.cs" Inherits="ExameAnalysis.Pages.ChartPages.StudentTrackingAnalysisChart" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1"><meta charset="utf-8" /><title>学生追踪分析图</title><script src="/Scripts/common.js"></script></head>
<body>
<form id="form1" runat="server">
    <h4><%= Subname %> 学生追踪</h4>
    指标：<select id="kpi" onchange="draw()"></select>
    <div id="chart"></div>
</form>
<script>
    '原始分,班离差,班级标准分,班级T分,班级百分等级,班级排名,班级均分比值,校离差,年级标准分,年级T分,年级百分等级,年级排名,年级均分比值'
        .split(',').forEach(function (k) { $('kpi').innerHTML += '<option>' + k + '</option>'; });
    // 每个学生一行、每次考试（日期）一列
    function draw() {
        postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'StudentTrackingAnalysisChart.kpi', kpi: $('kpi').value,
            exids: '<%= Exids %>', stids: '<%= Stids %>', subid: '<%= Subid %>' }, function (text) {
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
