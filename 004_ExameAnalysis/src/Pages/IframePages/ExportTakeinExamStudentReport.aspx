<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExportTakeinExamStudentReport.aspx.cs" Inherits="ExameAnalysis.Pages.IframePages.ExportTakeinExamStudentReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>导出学生名单</title><script src="/Scripts/common.js"></script></head>
<body>
    <b><%= HttpUtility.HtmlEncode(Examinfo.Exname) %>：<%= Target == "TakeinExam" ? "参考学生（含考场号、坐位号、考生号）" : "未参考学生" %></b>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink" onsubmit="return start()">
        <input type="hidden" name="action" value="ExportTakeinExamStudentReport" /><input type="hidden" name="cacheid" id="cacheid" />
        <input type="hidden" name="exid" value="<%= Examinfo.Exid %>" /><input type="hidden" name="clid" value="<%= Clid %>" /><input type="hidden" name="target" value="<%= Target %>" />
        文件名 <input name="filename" /> <input type="submit" value="导出" />
    </form>
    <div id="msg" style="color:red"></div>
    <iframe name="sink" style="display:none"></iframe>
    <script>
        function start() {
            $('cacheid').value = 'export' + new Date().getTime();
            setTimeout(poll, 1000);
            return true;
        }
        function poll() {
            postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'queryProcessing', cacheid: $('cacheid').value }, function (text) {
                var state = parseArray(text);
                if (state[0] == 'processing') { setTimeout(poll, 1000); return; }
                $('msg').innerHTML = state[1];
                postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'removeCache', cacheid: $('cacheid').value }, function () { });
            });
        }
    </script>
</body>
</html>
