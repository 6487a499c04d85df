<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExamsubDetail.aspx.cs" Inherits="ExameAnalysis.Pages.ExamsubDetail" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考试科目设置</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3><%= Subname %>（满分 <%= Fullscore %>）</h3>
    <h4>基本设置</h4>
    <table>
        <tr><td>录入方式</td><td><select id="inputtype"><option value="0">总分</option><option value="1">小题分</option></select></td>
            <td>录入人员</td><td><select id="inputuser"><option value="1">校登分员（年级模式）</option><option value="2">任课老师（班级模式）</option></select></td>
            <td>批阅方式</td><td><input id="conversionrules" size="3" value="<%= Examsubinfo.Conversionrules ?? 0 %>" /></td></tr>
        <tr><td>考试日期</td><td><input id="exdate" value="<%= Examsubinfo.Exdate.HasValue ? Examsubinfo.Exdate.Value.ToString("yyyy-MM-dd") : "" %>" /></td>
            <td>满分</td><td><input id="fullscore" size="5" value="<%= Fullscore %>" /></td></tr>
        <tr><td>等级线</td><td colspan="5">优秀 <input id="excellent" size="5" value="<%= Examsubinfo.Excellent %>" /> 良好 <input id="good" size="5" value="<%= Examsubinfo.Good %>" />
            中等 <input id="normal" size="5" value="<%= Examsubinfo.Normal %>" /> 较差 <input id="poor" size="5" value="<%= Examsubinfo.Poor %>" />
            <input type="button" value="保存" onclick="saveBasic()" /></td></tr>
        <tr><td>批次线</td><td colspan="5">一批 <input id="firstbatchline" size="5" value="<%= Examsubinfo.FirstBatchLine %>" /> 二批 <input id="secondbatchline" size="5" value="<%= Examsubinfo.SecondBatchLine %>" />
            三批 <input id="threebatchline" size="5" value="<%= Examsubinfo.ThreeBatchLine %>" /> <input type="button" value="保存" onclick="saveBatchLine()" /></td></tr>
    </table>
    <h4>试题</h4>
    <table border="1" cellspacing="0" cellpadding="2">
        <thead><tr><th>大题号</th><th>小题号</th><th>题型</th><th>题分</th><th>知识块</th><th>知识点</th><th>能力水平</th><th>期望得分率</th></tr></thead>
        <tbody id="questions"></tbody>
    </table>
    <input type="button" value="添加试题" onclick="addQuestion([])" /> <input type="button" value="保存试题" onclick="saveQuestions()" />
    <input type="button" value="清空试题" onclick="deleteQuestions()" /> <input type="button" value="下载试题信息" onclick="$('topicForm').submit()" />
    <form id="topicForm" method="post" action="/Pages/HttpHandler/Excel/DealExcel.ashx" target="sink">
        <input type="hidden" name="action" value="ExportExaminationPaperTopicReport" /><input type="hidden" name="cacheid" value="topic" />
        <input type="hidden" name="exid" value="<%= Exid %>" /><input type="hidden" name="subid" value="<%= Subid %>" />
    </form>
    <h4>分数段 <a href="SiList.aspx?exid=<%= Exid %>&subid=<%= Subid %>&fullscore=<%= Fullscore %>&intype=<%= Intype %>">编辑</a></h4>
    <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate><%# Eval("Inname") %>：<%# Eval("Insvalue") %>-<%# Eval("Inevalue") %>；</ItemTemplate></asp:Repeater>
    <h4>附件</h4>
    <form id="uploadForm" method="post" enctype="multipart/form-data" action="/Pages/HttpHandler/UploadFile.ashx" target="sink">
        <input type="hidden" name="cacheid" id="cacheid" /><input type="hidden" name="attachid" id="attachid" />
        <input type="hidden" name="exid" value="<%= Exid %>" /><input type="hidden" name="subid" value="<%= Subid %>" />
        试卷 <input type="file" name="file0" /> <input type="button" value="上传" onclick="upload(0)" /> <a href="<%= (Examsubinfo.Exampaper ?? "").TrimStart('~') %>"><%= Examsubinfo.Exampaper %></a><br />
        双向细目表 <input type="file" name="file1" /> <input type="button" value="上传" onclick="upload(1)" /> <a href="<%= (Examsubinfo.Twowaytable ?? "").TrimStart('~') %>"><%= Examsubinfo.Twowaytable %></a><br />
        其他 <input type="file" name="file2" /> <input type="button" value="上传" onclick="upload(2)" /> <a href="<%= (Examsubinfo.Otherfiles ?? "").TrimStart('~') %>"><%= Examsubinfo.Otherfiles %></a>
    </form>
    <div id="msg" style="color:red"></div>
    <iframe name="sink" style="display:none"></iframe>
    <script>
        var q = [<asp:Repeater ID="Repeater2" runat="server"><ItemTemplate>['<%# Eval("PrimaryQuestionSeq") %>', '<%# Eval("SubQuestionSeq") %>', '<%# Eval("QuestionType") %>', '<%# Eval("QuestionScore") %>', '<%# Eval("KnowledgeBlock") %>', '<%# Eval("KnowledgePoint") %>', '<%# Eval("AbilityLevel") %>', '<%# Eval("ExpectRate") %>'],</ItemTemplate></asp:Repeater>];
    </script>
    <script>
        var exid = '<%= Exid %>', subid = '<%= Subid %>';
        $('inputtype').value = '<%= Examsubinfo.Inputtype ?? 0 %>';
        $('inputuser').value = '<%= Examsubinfo.Inputuser ?? 1 %>';
        function values(ids) {
            var data = { exid: exid, subid: subid };
            ids.forEach(function (id) { data[id] = $(id).value; });
            return data;
        }
        function saveBasic() {
            var data = values(['inputtype', 'inputuser', 'conversionrules', 'exdate', 'excellent', 'good', 'normal', 'poor', 'fullscore']);
            data.action = 'addBasicInfo';
            postForm('/Pages/HttpHandler/ExamsubDetail.ashx', data, function (text) { $('msg').innerHTML = text == '0' ? '已保存' : '保存失败，请填写全部设置'; });
        }
        function saveBatchLine() {
            var data = values(['firstbatchline', 'secondbatchline', 'threebatchline']);
            data.action = 'AddBatchLine';
            postForm('/Pages/HttpHandler/ExamsubDetail.ashx', data, function (text) { $('msg').innerHTML = text == '0' ? '已保存' : '保存失败'; });
        }
        function addQuestion(r) {
            var tr = document.createElement('tr');
            for (var i = 0; i < 8; i++) tr.innerHTML += '<td><input size="6" value="' + (r[i] || '') + '" /></td>';
            $('questions').appendChild(tr);
        }
        q.forEach(addQuestion);
        function saveQuestions() {
            var rows = Array.prototype.map.call($('questions').rows, function (tr) {
                return [exid, subid].concat(Array.prototype.map.call(tr.getElementsByTagName('input'), function (i) { return i.value; })).join('|');
            });
            postForm('/Pages/HttpHandler/QuestionList.ashx', { action: 'add', data: rows.join('$') }, function (text) { $('msg').innerHTML = text == '0' ? '试题已保存' : '保存失败'; });
        }
        function deleteQuestions() {
            postForm('/Pages/HttpHandler/QuestionList.ashx', { action: 'delete', exid: exid, subid: subid }, function (text) {
                if (text == '0') $('questions').innerHTML = '';
                $('msg').innerHTML = text == '0' ? '试题已清空' : '清空失败';
            });
        }
        function upload(attachid) {
            $('attachid').value = attachid;
            $('cacheid').value = 'upload' + new Date().getTime();
            $('uploadForm').submit();
            $('msg').innerHTML = '正在上传……';
            poll($('cacheid').value, function () { location.reload(); });
        }
        // 查询上传/导入的处理状态，完成后清除
        function poll(cacheid, done) {
            postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'queryProcessing', cacheid: cacheid }, function (text) {
                var state = parseArray(text);
                if (state[0] == 'processing') { setTimeout(function () { poll(cacheid, done); }, 1000); return; }
                $('msg').innerHTML = state[1];
                postForm('/Pages/HttpHandler/ImportState.ashx', { action: 'removeCache', cacheid: cacheid }, function () { });
                if (state[0] == 'done') setTimeout(done, 1000);
            });
        }
    </script>
</body>
</html>
