<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExportTeacher.aspx.cs" Inherits="ExameAnalysis.Pages.IframePages.ExportTeacher" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>导出教师</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>导出教师<%= EduLevel %></h3>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="result" onsubmit="return start(this)">
        <input type="hidden" name="action" value="ExportTeacher" /><input type="hidden" name="cacheid" />
        <input type="hidden" name="edulevel" value="<%= EduLevel %>" />
        文件名：<input name="filename" value="教师列表<%= EduLevel %>" />.xls <input type="submit" value="导出" />
    </form>
    <div id="msg" style="color:red"></div>
    <a href="/Pages/TcList.aspx">返回教师列表</a>
    <iframe name="result" style="display:none"></iframe>
    <script>
        // 提交到 DealExcel，再经 ImportState 查询处理结果
        function start(form) {
            var cacheid = 'tc' + new Date().getTime();
            form.cacheid.value = cacheid;
            $('msg').innerHTML = '正在导出...';
            setTimeout(function () { poll(cacheid); }, 1000);
            return true;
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
