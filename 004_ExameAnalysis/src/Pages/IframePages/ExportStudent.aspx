<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExportStudent.aspx.cs" Inherits="ExameAnalysis.Pages.IframePages.ExportStudent" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>导出学生</title><script src="/Scripts/common.js"></script></head>
<body>
    <h4>导出 <%= Grname %> <%= Clname %> 学生</h4>
    <form method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink" onsubmit="track(this)">
        <input type="hidden" name="action" value="ExportStudent" /><input type="hidden" name="cacheid" />
        <input type="hidden" name="year" value="<%= Year %>" /><input type="hidden" name="clid" value="<%= Clid %>" />
        <input type="hidden" name="grname" value="<%= Grname %>" /><input type="hidden" name="clname" value="<%= Clname %>" />
        文件名：<input name="filename" value="<%= Grname %><%= Clname %>学生" />.xls <input type="submit" value="导出" />
    </form>
    <div id="msg" style="color:red"></div>
    <iframe name="sink" style="display:none"></iframe>
    <script>
        // 提交后按 cacheid 查询导出进度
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
                    }
                });
            }, 1000);
        }
    </script>
</body>
</html>
