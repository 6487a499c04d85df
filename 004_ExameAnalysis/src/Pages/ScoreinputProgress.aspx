<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ScoreinputProgress.aspx.cs" Inherits="ExameAnalysis.Pages.ScoreinputProgress" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>录入进度</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>成绩录入进度</h3>
    考试：<select id="exam" onchange="loadExam()"><option value="">请选择</option><%= ExamOpts %></select>
    科目：<select id="subid" onchange="load()"></select>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th>班级</th><th>班级人数</th><th>不参考</th><th>参考</th><th>缺考</th><th>已录</th><th>进度</th></tr></thead>
        <tbody id="rows"></tbody>
    </table>
    <script>
        var url = '/Pages/HttpHandler/ExamList.ashx';
        function exid() { return $('exam').value.split('|')[0]; }
        function loadExam() {
            $('subid').innerHTML = $('rows').innerHTML = '';
            if (exid() == '') return;
            postForm(url, { action: 'GetSubListByExid', exid: exid() }, function (text) {
                $('subid').innerHTML = parseArray(text).map(function (r) { return '<option value="' + r[0] + '">' + r[1] + '</option>'; }).join('');
                load();
            });
        }
        function load() {
            $('rows').innerHTML = '';
            if (!$('subid').value) return;
            postForm(url, { action: 'GetScoreInputProgressByEsid', exid: exid(), subid: $('subid').value }, function (text) {
                $('rows').innerHTML = '';
                parseArray(text).forEach(function (r) {
                    var tr = document.createElement('tr');
                    tr.innerHTML = '<td>' + r.slice(1, 7).join('</td><td>') + '</td><td>' + (parseFloat(r[7]) >= 100 ? '已完成' : r[7] + '%') + '</td>';
                    $('rows').appendChild(tr);
                });
            });
        }
    </script>
</body>
</html>
