<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SiList.aspx.cs" Inherits="ExameAnalysis.Pages.SiList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>分数段</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>分数段（满分 <%= Fullscore %>）</h3>
    <table border="1" cellspacing="0" cellpadding="2">
        <thead><tr><th>名称</th><th>起始分</th><th>结束分</th><th>顺序</th></tr></thead>
        <tbody id="rows"></tbody>
    </table>
    <input type="button" value="添加分数段" onclick="addRow([])" /> <input type="button" value="保存" onclick="save()" /> <input type="button" value="全部删除" onclick="del()" />
    <div id="msg" style="color:red"></div>
    <script>
        var first = [<asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>['<%# Eval("Inname") %>', '<%# Eval("Insvalue") %>', '<%# Eval("Inevalue") %>', '<%# Eval("Seq") %>'],</ItemTemplate></asp:Repeater>];
    </script>
    <script>
        var exid = '<%= Exid %>', subid = '<%= Subid %>', fullscore = '<%= Fullscore %>', intype = '<%= Intype %>';
        function addRow(r) {
            var tr = document.createElement('tr');
            for (var i = 0; i < 4; i++) tr.innerHTML += '<td><input size="8" value="' + (r[i] || '') + '" /></td>';
            $('rows').appendChild(tr);
        }
        first.forEach(addRow);
        function save() {
            var data = Array.prototype.map.call($('rows').rows, function (tr) {
                var v = Array.prototype.map.call(tr.getElementsByTagName('input'), function (i) { return i.value; });
                return [v[0], v[1], v[2], subid, exid, fullscore, intype, v[3]].join('|');
            });
            postForm('/Pages/HttpHandler/SiList.ashx', { action: 'add', data: data.join('$') }, function (text) { $('msg').innerHTML = text == '0' ? '已保存' : '保存失败'; });
        }
        function del() {
            postForm('/Pages/HttpHandler/SiList.ashx', { action: 'delete', exid: exid, subid: subid, intype: intype }, function (text) {
                if (text == '0') $('rows').innerHTML = '';
                $('msg').innerHTML = text == '0' ? '已删除' : '删除失败';
            });
        }
    </script>
</body>
</html>
