<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InputScore.aspx.cs" Inherits="ExameAnalysis.Pages.InputScore" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩录入</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>成绩录入</h3>
    考试：<select id="exam" onchange="loadExam()"><option value="">请选择</option><%= ExamOpts %></select>
    班级：<select id="clid" onchange="load()"></select>
    科目：<select id="subid" onchange="load()"></select>
    <input type="button" value="保存" onclick="save()" />
    <a href="javascript:void(0)" onclick="dialog('ImportScore.aspx', true)">Excel导入本班成绩</a>
    <a href="javascript:void(0)" onclick="dialog('ImportScoreByExamineeNumber.aspx', false)">按考号导入全年级成绩</a>
    <div id="msg" style="color:red"></div>
    <iframe id="dialogFrame" style="display:none;width:100%;height:160px;border:1px solid #ccc"></iframe>
    <table border="1" cellspacing="0" cellpadding="3" style="margin-top:8px">
        <thead id="head"></thead>
        <tbody id="rows"></tbody>
    </table>
    <script>
        var url = '/Pages/HttpHandler/ExamList.ashx', inputtype = '0';
        function exid() { return $('exam').value.split('|')[0]; }
        function options(text) { return parseArray(text).map(function (r) { return '<option value="' + r[0] + '">' + r[1] + '</option>'; }).join(''); }
        function loadExam() {
            $('clid').innerHTML = $('subid').innerHTML = $('rows').innerHTML = '';
            if (exid() == '') return;
            postForm(url, { action: 'GetClassListByExid', exid: exid() }, function (text) {
                $('clid').innerHTML = options(text);
                postForm(url, { action: 'GetSubListByExid', exid: exid() }, function (text) { $('subid').innerHTML = options(text); load(); });
            });
        }
        function load() {
            $('rows').innerHTML = '';
            if (!$('clid').value || !$('subid').value) return;
            postForm(url, { action: 'GetScoreTable', exid: exid(), clid: $('clid').value, subid: $('subid').value }, function (text) {
                $('rows').innerHTML = '';
                var i = text.indexOf('|'), j = text.indexOf('|', i + 1), rows = parseArray(text.substring(j + 1));
                inputtype = text.substring(0, i);
                var head = '<tr><th>学号</th><th>姓名</th><th>缺考</th>';
                if (inputtype == '1' && rows.length > 0) rows[0][5].forEach(function (q) { head += '<th>' + q[0] + '.' + q[1] + '<br />' + q[2] + '(' + q[3] + ')</th>'; });
                else head += '<th>分数(满分' + text.substring(i + 1, j) + ')</th>';
                $('head').innerHTML = head + '</tr>';
                rows.forEach(function (r) {
                    var tr = document.createElement('tr'), html = '<td>' + r[1] + '</td><td>' + r[2] + '</td><td><input type="checkbox"' + (r[4] == '1' ? ' checked' : '') + ' /></td>';
                    if (inputtype == '1') r[5].forEach(function (q) { html += '<td><input size="4" value="' + q[4] + '" /></td>'; });
                    else html += '<td><input size="5" value="' + r[3] + '" /></td>';
                    tr.innerHTML = html;
                    tr.stcode = r[1];
                    $('rows').appendChild(tr);
                });
            });
        }
        function save() {
            var data = Array.prototype.map.call($('rows').rows, function (tr) {
                var inputs = tr.getElementsByTagName('input'), scores = [];
                for (var k = 1; k < inputs.length; k++) scores.push(inputs[k].value);
                return [tr.stcode, inputs[0].checked ? '1' : '0', scores.join(',')].join('|');
            });
            postForm(url, { action: 'SaveScore', exid: exid(), clid: $('clid').value, subid: $('subid').value, data: data.join('$') }, function (text) {
                $('msg').innerHTML = text == '0' ? '已保存' : '保存失败';
            });
        }
        function dialog(page, byClass) {
            var e = $('exam'), c = $('clid'), s = $('subid');
            if (exid() == '' || !s.value || (byClass && !c.value)) return;
            $('dialogFrame').style.display = '';
            $('dialogFrame').src = '/Pages/IframePages/' + page + '?exid=' + exid() + '&exname=' + encodeURIComponent(e.options[e.selectedIndex].text)
                + '&subid=' + s.value + '&subname=' + encodeURIComponent(s.options[s.selectedIndex].text)
                + (byClass ? '&clid=' + c.value + '&clname=' + encodeURIComponent(c.options[c.selectedIndex].text) : '');
        }
    </script>
</body>
</html>
