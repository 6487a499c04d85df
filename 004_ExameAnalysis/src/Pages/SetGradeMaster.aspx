<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.SetGradeMaster" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>年级组长</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>年级组长（<%= Ayinfo.Ayname %> <%= Ayinfo.Ayterm %>）</h3>
    年级：<select id="grade" onchange="current()"><%= GrOptions %></select>
    查找教师（姓名）：<input id="key" /> <input type="button" value="查找" onclick="find()" />
    <table>
        <tr><td>教师<br /><select id="teachers" multiple="multiple" size="12" style="width:200px"></select></td>
            <td><input type="button" value="添加 &gt;" onclick="add()" /><br /><input type="button" value="&lt; 移除" onclick="removeChosen()" /></td>
            <td>年级组长<br /><select id="chosen" multiple="multiple" size="12" style="width:200px"></select></td></tr>
    </table>
    <input type="button" value="保存" onclick="save()" /> <span id="msg" style="color:red"></span>
    <script>
        var url = '/Pages/HttpHandler/TcList.ashx', ayid = '<%= Ayinfo.Ayid %>';
        function find() {
            postForm(url, { action: 'GetList', tccode: '', tcname: $('key').value, edulevel: '' }, function (text) {
                var html = '';
                parseArray(text).forEach(function (r) { html += '<option value="' + r[1] + '">(' + r[1] + ')' + r[2] + '</option>'; });
                $('teachers').innerHTML = html;
            });
        }
        // 所选年级当前的年级组长
        function current() {
            $('chosen').innerHTML = '';
            if ($('grade').value == '') return;
            postForm(url, { action: 'GetCurrentGradeMaster', ayid: ayid, grade: $('grade').value }, function (text) {
                var html = '';
                parseArray(text).forEach(function (r) { html += '<option value="' + r[0] + '">(' + r[0] + ')' + r[1] + '</option>'; });
                $('chosen').innerHTML = html;
            });
        }
        function add() {
            Array.prototype.forEach.call($('teachers').selectedOptions, function (o) {
                if (!Array.prototype.some.call($('chosen').options, function (c) { return c.value == o.value; })) $('chosen').appendChild(o.cloneNode(true));
            });
        }
        function removeChosen() { Array.prototype.slice.call($('chosen').selectedOptions).forEach(function (o) { o.remove(); }); }
        function save() {
            if ($('grade').value == '') { $('msg').innerHTML = '请选择年级'; return; }
            var codes = Array.prototype.map.call($('chosen').options, function (o) { return o.value; });
            postForm(url, { action: 'SaveGradeMasterSettings', ayid: ayid, grade: $('grade').value, grademasters: codes.join(',') }, function (text) {
                $('msg').innerHTML = text == '0' ? '已保存' : '保存失败';
            });
        }
        find();
    </script>
</body>
</html>
