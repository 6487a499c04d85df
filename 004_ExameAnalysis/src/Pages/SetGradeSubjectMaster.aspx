<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SetGradeSubjectMaster.aspx.cs" Inherits="ExameAnalysis.Pages.SetGradeSubjectMaster" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>备课组长</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>备课组长（<%= Ayinfo.Ayname %> <%= Ayinfo.Ayterm %>）</h3>
    年级：<select id="grade" onchange="current()"><%= GrOptions %></select>
    科目：<select id="subid" onchange="current()"><%= SubOptions %></select>
    查找教师（姓名）：<input id="key" /> <input type="button" value="查找" onclick="find()" />
    <table>
        <tr><td>教师<br /><select id="teachers" multiple="multiple" size="12" style="width:200px"></select></td>
            <td><input type="button" value="添加 &gt;" onclick="add()" /><br /><input type="button" value="&lt; 移除" onclick="removeChosen()" /></td>
            <td>备课组长<br /><select id="chosen" multiple="multiple" size="12" style="width:200px"></select></td></tr>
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
        // 所选年级、科目当前的备课组长
        function current() {
            $('chosen').innerHTML = '';
            if ($('grade').value == '' || $('subid').value == '') return;
            postForm(url, { action: 'GetCurrentGradeSubjectMaster', ayid: ayid, grade: $('grade').value, subid: $('subid').value }, function (text) {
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
            if ($('grade').value == '' || $('subid').value == '') { $('msg').innerHTML = '请选择年级和科目'; return; }
            var codes = Array.prototype.map.call($('chosen').options, function (o) { return o.value; });
            postForm(url, { action: 'SaveGradeSubjectMasterSettings', ayid: ayid, grade: $('grade').value, subid: $('subid').value,
                gradesubjectmasters: codes.join(',') }, function (text) {
                $('msg').innerHTML = text == '0' ? '已保存' : '保存失败';
            });
        }
        find();
    </script>
</body>
</html>
