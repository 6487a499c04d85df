<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.ScoreCalculate" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>成绩计算</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>成绩计算</h3>
    考试：<select id="exam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select>
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th>科目</th><th>类型</th><th>参考人数</th><th>已登分人数</th><th>状态</th><th>最后计算时间</th><th></th></tr></thead>
        <tbody id="rows"></tbody>
    </table>
    <div id="msg" style="color:red"></div>
    <script>
        function exid() { return $('exam').value.split('|')[0]; }
        function load() {
            $('rows').innerHTML = '';
            if (exid() == '') return;
            postForm('/Pages/HttpHandler/ScoreCalculate.ashx', { action: 'GetScoreCalculateInfoByExid', exid: exid() }, function (text) {
                parseArray(text).forEach(function (r) {
                    var tr = document.createElement('tr');
                    tr.innerHTML = '<td>' + r[1] + '</td><td>' + r[2] + '</td><td>' + r[3] + '</td><td>' + r[4] + '</td><td>'
                        + (r[6] == '' ? '未计算' : '已计算') + '</td><td>' + r[6] + '</td><td><a href="javascript:void(0)">计算</a></td>';
                    tr.getElementsByTagName('a')[0].onclick = function () { calculate(r[0], r[1]); };
                    $('rows').appendChild(tr);
                });
            });
        }
        function calculate(subid, subname) {
            $('msg').innerHTML = '正在计算 ' + subname + '……';
            postForm('/Pages/HttpHandler/ScoreCalculate.ashx', { action: 'Calculate', exid: exid(), subid: subid, subname: subname }, function (text) {
                $('msg').innerHTML = subname + (text == '0' ? ' 计算完成' : ' 计算失败');
                load();
            });
        }
    </script>
</body>
</html>
