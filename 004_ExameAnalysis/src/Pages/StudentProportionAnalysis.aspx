<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StudentProportionAnalysis.aspx.cs" Inherits="ExameAnalysis.Pages.StudentProportionAnalysis" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学生对比分析</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学生对比分析</h3>
    考试：<select id="exam" onchange="load()"><option value="">请选择</option><%= ExamOpts %></select>
    班级：<select id="class" onchange="students()"><%= ClassOpts %></select>
    <div>科目：<span id="subjects"><%= SubjectOpts %></span></div>
    <div>学生：<span id="students"></span></div>
    <input type="button" value="对比" onclick="draw()" />
    <div id="chart"></div>
    <script>
        function exid() { return $('exam').value.split('|')[0]; }
        function checkedValues(name) {
            return [].filter.call(document.getElementsByName(name), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
        }
        function load() {
            $('class').innerHTML = ''; $('subjects').innerHTML = ''; $('students').innerHTML = '';
            if (exid() == '') return;
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetClassListByExid', exid: exid() }, function (t) {
                parseArray(t).forEach(function (c) { $('class').innerHTML += '<option value="' + c[0] + '">' + c[1] + '</option>'; });
                students();
            });
            postForm('/Pages/HttpHandler/ExamList.ashx', { action: 'GetSubListByExid', exid: exid() }, function (t) {
                parseArray(t).forEach(function (s) { $('subjects').innerHTML += '<label><input type="checkbox" name="subid" value="' + s[0] + '" checked="checked" />' + s[1] + '</label> '; });
            });
        }
        function students() {
            $('students').innerHTML = '';
            postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'GetExamstudentByEcids', exids: exid(), clid: $('class').value }, function (t) {
                parseArray(t).forEach(function (s) { $('students').innerHTML += '<label><input type="checkbox" name="stid" value="' + s[0] + '" checked="checked" />(' + s[1] + ')' + s[2] + '</label> '; });
            });
        }
        // 各科成绩与班级T分：每个学生一行，另加班均分、年级均分
        function draw() {
            if (checkedValues('stid') == '' || checkedValues('subid') == '') { alert('请选择科目和学生'); return; }
            postForm('/Pages/HttpHandler/Chart/DealChart.ashx', { action: 'GetExamSomeStudentsAllSubjectsScore', exid: exid(), clid: $('class').value,
                stids: checkedValues('stid'), subids: checkedValues('subid') }, function (text) {
                var r = text.split('|').map(function (s) { return s.charAt(0) == '[' ? parseArray(s) : s; });
                function named(rows) { return rows.map(function (row, i) { return [r[1][i], row]; }); }
                function table(title, rows) {
                    var h = '<h4>' + title + '</h4><table border="1" cellspacing="0" cellpadding="4"><tr><th></th>';
                    r[0].forEach(function (s) { h += '<th>' + s + '</th>'; });
                    rows.forEach(function (row) {
                        h += '</tr><tr><th>' + row[0] + '</th>';
                        row[1].forEach(function (v) { h += '<td>' + (v == null ? '' : v) + '</td>'; });
                    });
                    return h + '</tr></table>';
                }
                $('chart').innerHTML = table('成绩', named(r[3]).concat([[r[5], r[6]], [r[7], r[8]]])) + table('班级T分', named(r[4]));
            });
        }
    </script>
</body>
</html>
