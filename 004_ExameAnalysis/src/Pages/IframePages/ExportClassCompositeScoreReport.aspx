<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.IframePages.ExportClassCompositeScoreReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>导出班级组合科目成绩单</title><script src="/Scripts/common.js"></script></head>
<body>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="download" onsubmit="return start(this)">
        <input type="hidden" name="action" value="ExportClassCompositeScoreReport" /><input type="hidden" name="cacheid" />
        <input type="hidden" name="exid" value="<%= Exid %>" /><input type="hidden" name="exname" value="<%= Exname %>" />
        <input type="hidden" name="clid" value="<%= Clid %>" /><input type="hidden" name="clname" value="<%= Clname %>" />
        <input type="hidden" name="subname" value="<%= Subname %>" />
        <input type="hidden" name="kpi" value="<%= Kpi %>" />
        <div><%= Exname %>-<%= Clname %>-<%= Subname %>：<%= Kpi %></div>
        文件名：<input name="filename" /> <input type="submit" value="导出" /> <span id="state"></span>
    </form>
    <iframe name="download" style="display:none"></iframe>
    <script>
        // 导出结果由 ImportState.ashx 按 cacheid 查询
        function start(f) {
            var id = f.cacheid.value = new Date().getTime();
            $('state').innerHTML = '正在导出……';
            var timer = setInterval(function () {
                postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'queryProcessing', cacheid: id }, function (text) {
                    var s = parseArray(text);
                    if (s[0] == 'processing') return;
                    clearInterval(timer);
                    $('state').innerHTML = s[1];
                    postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'removeCache', cacheid: id }, function () { });
                });
            }, 1000);
            return true;
        }
    </script>
</body>
</html>
