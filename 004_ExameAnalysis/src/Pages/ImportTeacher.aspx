<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ImportTeacher.aspx.cs" Inherits="ExameAnalysis.Pages.ImportTeacher" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>导入教师</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>导入教师</h3>
    <form id="template" method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="result" onsubmit="return start(this)">
        <input type="hidden" name="action" value="ExportTeacherTemplate" /><input type="hidden" name="cacheid" />
        1. <input type="submit" value="下载导入模板" />
    </form>
    <form id="upload" method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="result" enctype="multipart/form-data" onsubmit="return start(this)">
        <input type="hidden" name="action" value="ImportTeacher" /><input type="hidden" name="cacheid" />
        2. 填好的模板（.xls）：<input type="file" name="file" accept=".xls" /> <input type="submit" value="导入" />
    </form>
    <div id="msg" style="color:red"></div>
    <a href="/Pages/TcList.aspx">返回教师列表</a>
    <iframe name="result" style="display:none"></iframe>
    <script>
        // 提交到 DealExcel，再经 ImportState 查询处理结果
        function start(form) {
            var cacheid = 'tc' + new Date().getTime();
            form.cacheid.value = cacheid;
            $('msg').innerHTML = '正在处理...';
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
