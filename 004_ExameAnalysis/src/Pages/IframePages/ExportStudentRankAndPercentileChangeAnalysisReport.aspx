<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExportStudentRankAndPercentileChangeAnalysisReport.aspx.cs" Inherits="ExameAnalysis.Pages.IframePages.ExportStudentRankAndPercentileChangeAnalysisReport" %>
<!DOCTYPE html>
<html>
<head runat="server" id="Head1"><meta charset="utf-8" /><title>导出学生进退步分析</title><script src="/Scripts/common.js"></script></head>
<body>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="download" onsubmit="return exportStart()">
        <input type="hidden" name="action" value="ExportStudentRankAndPercentileChangeAnalysisReport" />
        <input type="hidden" name="cacheid" id="cacheid" />
        <input type="hidden" name="refexid" value="<%= RefExid %>" />
        <input type="hidden" name="curexid" value="<%= CurExid %>" />
        <input type="hidden" name="stids" value="<%= Stids %>" />
        <input type="hidden" name="subid" value="<%= Subid %>" />
        <input type="hidden" name="subname" value="<%= Subname %>" />
        <input type="hidden" name="analysisdim" value="<%= AnalysisDim %>" />
        <input type="hidden" name="threshold" value="<%= Threshold %>" />
        文件名：<input name="filename" size="40" />（留空用默认文件名） <input type="submit" value="导出" />
    </form>
    <iframe name="download" style="display:none"></iframe>
    <div id="msg"></div>
    <script>
        // 提交后按 cacheid 向 ImportState 查询导出状态
        function exportStart() { $('cacheid').value = new Date().getTime(); $('msg').innerHTML = '正在导出……'; setTimeout(poll, 1000); return true; }
        function poll() {
            postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'queryProcessing', cacheid: $('cacheid').value }, function (text) {
                var state = parseArray(text);
                $('msg').innerHTML = state[1];
                if (state[0] == 'processing') setTimeout(poll, 1000);
                else postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'removeCache', cacheid: $('cacheid').value }, function () { });
            });
        }
    </script>
</body>
</html>
