<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ImportStudent.aspx.cs" Inherits="ExameAnalysis.Pages.IframePages.ImportStudent" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>导入学生</title><script src="/Scripts/common.js"></script></head>
<body>
    <h4>导入学生到 <%= Grname %> <%= Clname %></h4>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink" onsubmit="track(this)">
        <input type="hidden" name="action" value="ExportStudentTemplate" /><input type="hidden" name="cacheid" />
        <input type="hidden" name="ayid" value="<%= Ayid %>" /><input type="hidden" name="year" value="<%= Year %>" />
        1. <input type="submit" value="下载导入模板" />
    </form>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink" enctype="multipart/form-data" onsubmit="track(this)">
        <input type="hidden" name="action" value="ImportStudent" /><input type="hidden" name="cacheid" />
        <input type="hidden" name="clid" value="<%= Clid %>" /><input type="hidden" name="year" value="<%= Year %>" />
        2. 填好的模板（.xls）：<input type="file" name="file" accept=".xls" /> <input type="submit" value="导入" />
    </form>
    <div id="msg" style="color:red"></div>
    <iframe name="sink" style="display:none"></iframe>
    <script>
        // 提交后按 cacheid 查询处理进度，直到完成或出错
        function track(form) {
            var cacheid = 'student' + new Date().getTime();
            form.cacheid.value = cacheid;
            $('msg').innerHTML = '正在处理...';
            var timer = setInterval(function () {
                postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'queryProcessing', cacheid: cacheid }, function (text) {
                    var state = parseArray(text);
                    $('msg').innerHTML = state[1];
                    if (state[0] != 'processing') {
                        clearInterval(timer);
                        postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'removeCache', cacheid: cacheid }, function () { });
                        if (state[0] == 'done' && form.action.value == 'ImportStudent' && parent.load) parent.load(1);
                    }
                });
            }, 1000);
        }
    </script>
</body>
</html>
