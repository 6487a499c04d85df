<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ComplexScoreList.aspx.cs" Inherits="ExameAnalysis.Pages.ComplexScoreList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>综合成绩</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>综合成绩</h3>
    考试：<select id="exam" onchange="loadExam()"><option value="">请选择</option><%= ExamOpts %></select>
    <div>班级：<span id="classes"><%= ClassOpts %></span></div>
    <div>科目：<span id="subjects"><%= SubjectOpts %></span></div>
    <div id="kpis" style="margin:8px 0"></div>
    <input type="button" value="查看各班均分" onclick="show()" /> <input type="button" value="导出综合成绩" onclick="exportReport()" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px"><thead id="head"></thead><tbody id="rows"></tbody></table>
    <iframe id="dialog" frameborder="0" width="100%" height="120"></iframe>
    <script>
        var basickpi = '班级名称,学号,姓名,性别', compositekpi = '组合总分,组合总分班级排名,组合总分年级排名';
        (basickpi + ',科目,是否参考,原始分,等级,班离差,班级标准分,班级T分,班级百分等级,班级排名,班级均分比值,校离差,年级标准分,年级T分,年级百分等级,年级排名,年级均分比值,' + compositekpi).split(',').forEach(function (k) {
            $('kpis').innerHTML += '<label><input type="checkbox" name="kpi" checked="checked" value="' + k + '" />' + k + '</label> ';
        });
        function boxes(id, name, rows) {
            $(id).innerHTML = rows.map(function (r) { return '<label><input type="checkbox" name="' + name + '" checked="checked" value="' + r[0] + '" />' + r[1] + '</label>'; }).join(' ');
        }
        function checked(name) {
            var v = [];
            [].forEach.call(document.getElementsByName(name), function (c) { if (c.checked) v.push(c.value); });
            return v.join(',');
        }
        function exid() { return $('exam').value.split('|')[0]; }
        function loadExam() {
            boxes('classes', 'clid', []); boxes('subjects', 'subid', []);
            if (exid() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exid() }, function (t) { boxes('classes', 'clid', parseArray(t)); });
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exid() }, function (t) { boxes('subjects', 'subid', parseArray(t)); });
        }
        // 各班(含全年级)各科平均分与年级排名
        function show() {
            postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'GetExamSomeClassesAllSubjectsScore', exid: exid(), clids: checked('clid'), subids: checked('subid') }, function (text) {
                var p = text.split('|').map(parseArray);
                $('head').innerHTML = '<tr><th>班级</th><th>' + p[0].join('</th><th>') + '</th></tr>';
                $('rows').innerHTML = p[1].map(function (clname, i) {
                    return '<tr><td>' + clname + '</td>' + p[3][i].map(function (avg, j) {
                        return '<td>' + (avg == null ? '' : avg) + (i < p[2].length && p[4][i][j] != null ? '（第' + p[4][i][j] + '名）' : '') + '</td>';
                    }).join('') + '</tr>';
                }).join('');
            });
        }
        function exportReport() {
            var exname = $('exam').options[$('exam').selectedIndex].text;
            var q = { ayid: '<%= Ayinfo.Ayid %>', year: $('exam').value.split('|')[2], exid: exid(), exname: exname.substring(0, exname.lastIndexOf('(')),
                clids: checked('clid'), subids: checked('subid'), kpi: checked('kpi'), basickpi: basickpi, compositekpi: compositekpi };
            if (q.clids == '' || q.subids == '') { alert('请选择考试、班级和科目'); return; }
            var p = [];
            for (var k in q) p.push(k + '=' + encodeURIComponent(q[k]));
            $('dialog').src = '/Pages/IframePages/ExportComplexScoreReport.aspx?' + p.join('&');
        }
    </script>
</body>
</html>
