<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ImportScoreByExamineeNumber.aspx.cs" Inherits="ExameAnalysis.Pages.IframePages.ImportScoreByExamineeNumber" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>按考号导入成绩</title><script src="/Scripts/common.js"></script></head>
<body>
    <b><%= Exname %> <%= Subname %>（按考号，全年级）</b>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink">
        <input type="hidden" name="action" value="ExportScoreByExamineeNumberTemplate" /><input type="hidden" name="cacheid" value="template" />
        <input type="submit" value="下载按考号录入模板" />
    </form>
    <form id="upload" method="post" enctype="multipart/form-data" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink" onsubmit="return start()">
        <input type="hidden" name="action" value="ImportScoreByExamineeNumber" /><input type="hidden" name="cacheid" id="cacheid" />
        <input type="hidden" name="exid" value="<%= Exid %>" /><input type="hidden" name="subid" value="<%= Subid %>" />
        <input type="file" name="file" accept=".xls" /> <input type="submit" value="导入" />
    </form>
    <div id="msg" style="color:red"></div>
    <iframe name="sink" style="display:none"></iframe>
    <script>
        function start() {
            $('cacheid').value = 'import' + new Date().getTime();
            $('msg').innerHTML = '正在导入……';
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
