<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExamList.aspx.cs" Inherits="ExameAnalysis.Pages.ExamList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>考试</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3><%= GradeName %>考试 <select onchange="location.href='?grade='+this.value"><%= GrOptions %></select></h3>
    <table border="1" cellspacing="0" cellpadding="4">
        <thead><tr><th>考试名称</th><th>类型</th><th>专业</th><th>开始</th><th>结束</th><th>总评比例</th><th>登分</th><th></th></tr></thead>
        <tbody id="rows"></tbody>
    </table>
    <div id="pager"></div>
    <h4 id="formTitle">新增考试</h4>
    <table>
        <tr><td>考试名称</td><td><input id="exname" /></td><td>类型</td><td><select id="extype"><%= ExamtypeOptions %></select></td>
            <td>专业</td><td><select id="major"><%= ClasstypeOptions %></select></td></tr>
        <tr><td>开始日期</td><td><input id="exsdate" placeholder="yyyy-MM-dd" /></td><td>结束日期</td><td><input id="exedate" placeholder="yyyy-MM-dd" /></td>
            <td>总评比例(%)</td><td><input id="percentage" value="100" size="4" /></td></tr>
        <tr><td>登分</td><td><select id="forbiddenstatus"><option value="0">允许登分</option><option value="1">禁止登分</option></select></td>
            <td colspan="4"><input type="button" value="保存" onclick="save()" /> <input type="button" value="新增" onclick="edit(null)" /></td></tr>
    </table>
    <div id="msg" style="color:red"></div>
    <div id="setting" style="display:none">
        <h4 id="settingTitle"></h4>
        参考班级：<span id="classes"></span> <input type="button" value="保存参考班级" onclick="saveClasses()" />
        <input type="button" value="按参考班级生成参考学生" onclick="call('InitExamstudents')" />
        <input type="button" value="清空参考学生" onclick="call('DeleteAllExamstuByExid')" />
        <p>生成考号：参照考试 <select id="refexid" onchange="loadRefSubjects()"><option value="">无</option></select>
            科目 <select id="subname"><option value="">无</option></select>
            每考场人数 <input id="roomcapacity" value="30" size="3" /> 前缀 <input id="prefix" size="6" />
            <input type="button" value="生成考号" onclick="generate()" />
            <a href="javascript:void(0)" onclick="dialog('ImportExamineeNumber.aspx?exid=' + current[0])">导入考号</a>
            <a href="javascript:void(0)" onclick="dialog('ExportTakeinExamStudentReport.aspx?target=TakeinExam&exid=' + current[0])">导出参考学生</a>
            <a href="javascript:void(0)" onclick="dialog('ExportTakeinExamStudentReport.aspx?target=Absent&exid=' + current[0])">导出未参考学生</a></p>
        <iframe id="dialogFrame" style="display:none;width:100%;height:160px;border:1px solid #ccc"></iframe>
        <table border="1" cellspacing="0" cellpadding="3">
            <thead><tr><th></th><th>班级</th><th>学号</th><th>姓名</th><th>性别</th><th>考场号</th><th>坐位号</th><th>考生号</th><th>状态</th></tr></thead>
            <tbody id="students"></tbody>
        </table>
        <input type="button" value="退出考试" onclick="quitOrJoin('QuitExam')" /> <input type="button" value="参加考试" onclick="quitOrJoin('JoinExam')" />
    </div>
    <script>
        var first = [<asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>['<%# Eval("Exid") %>', '<%# Eval("Exname") %>', '<%# Eval("Extype") %>', '<%# Eval("Major") %>', '<%# Eval("Grade") %>', '<%# Eval("Exsdate", "{0:yyyy-MM-dd}") %>', '<%# Eval("Exedate", "{0:yyyy-MM-dd}") %>', '<%# Eval("Percentage") %>', '<%# Eval("ForbiddenStatus") %>'],</ItemTemplate></asp:Repeater>];
    </script>
    <script>
        var url = '/Pages/HttpHandler/ExamList.ashx', ayid = '<%= Ayinfo.Ayid %>', grade = '<%= Grade %>', pageSize = <%= PageSize %>;
        var pageIndex = 1, list = [], editing = null, current = null;
        function show(rows, count) {
            list = rows;
            $('rows').innerHTML = '';
            rows.forEach(function (r, i) {
                var tr = document.createElement('tr'), q = 'exid=' + r[0] + '&exname=' + encodeURIComponent(r[1]) + '&egrade=' + r[4];
                tr.innerHTML = '<td>' + r[1] + '</td><td>' + r[2] + '</td><td>' + r[3] + '</td><td>' + r[5] + '</td><td>' + r[6] + '</td><td>' + r[7]
                    + '</td><td>' + (r[8] == '1' ? '禁止' : '允许') + '</td><td><a href="ExamsubList.aspx?' + q + '">科目</a> <a href="CompositesubList.aspx?' + q
                    + '">组合科目</a> <a href="javascript:void(0)" onclick="setting(' + i + ')">参考学生与考号</a> <a href="javascript:void(0)" onclick="edit(list['
                    + i + '])">修改</a> <a href="javascript:void(0)" onclick="del(' + i + ')">删除</a></td>';
                $('rows').appendChild(tr);
            });
            pager($('pager'), pageIndex, pageSize, count, load);
        }
        function load(index) {
            pageIndex = index || pageIndex;
            postForm(url, { action: 'getpaged', pageIndex: pageIndex, pageSize: pageSize, ayid: ayid, grade: grade, exname: '' }, function (text) {
                var p = parsePaged(text);
                show(p.rows, p.count);
            });
        }
        function edit(r) {
            editing = r;
            $('formTitle').innerHTML = r ? '修改考试：' + r[1] : '新增考试';
            $('exname').value = r ? r[1] : '';
            $('extype').value = r ? r[2] : $('extype').value;
            $('major').value = r ? r[3] : $('major').value;
            $('major').disabled = !!r;
            $('exsdate').value = r ? r[5] : '';
            $('exedate').value = r ? r[6] : '';
            $('percentage').value = r ? r[7] : '100';
            $('forbiddenstatus').value = r && r[8] == '1' ? '1' : '0';
        }
        function save() {
            var data = { action: editing ? 'edit' : 'add', exname: $('exname').value, extype: $('extype').value, exsdate: $('exsdate').value,
                exedate: $('exedate').value, percentage: $('percentage').value, forbiddenstatus: $('forbiddenstatus').value };
            if (editing) data.exid = editing[0]; else { data.ayid = ayid; data.grade = grade; data.major = $('major').value; }
            postForm(url, data, function (text) {
                $('msg').innerHTML = text == '0' ? '已保存' : (text == '1' && !editing ? '本年级该专业已有同名考试' : '保存失败');
                if (text == '0') { edit(null); load(); }
            });
        }
        function del(i) {
            if (!confirm('删除考试“' + list[i][1] + '”及其全部成绩？')) return;
            postForm(url, { action: 'Delete', exids: list[i][0] }, function (text) {
                $('msg').innerHTML = text == '0' ? '已删除' : '删除失败';
                load();
            });
        }
        function setting(i) {
            current = list[i];
            $('setting').style.display = '';
            $('settingTitle').innerHTML = current[1] + '：参考班级、参考学生与考号';
            postForm(url, { action: 'GetClassSettingByExid', exid: current[0] }, function (text) {
                var parts = text.split('|'), html = '';
                [parseArray(parts[1]), parseArray(parts[0])].forEach(function (rows, other) {
                    rows.forEach(function (c) {
                        html += '<label><input type="checkbox" name="clid" value="' + c[0] + '"' + (other ? '' : ' checked') + ' />' + c[1] + '(' + c[2] + ')</label> ';
                    });
                });
                $('classes').innerHTML = html;
            });
            postForm(url, { action: 'GetExamByGrade', exid: current[0] }, function (text) {
                $('refexid').innerHTML = '<option value="">无</option>' + parseArray(text).map(function (e) { return '<option value="' + e[0] + '">' + e[1] + '</option>'; }).join('');
                loadRefSubjects();
            });
            loadStudents();
        }
        function checked(name) {
            return Array.prototype.filter.call(document.getElementsByName(name), function (c) { return c.checked; }).map(function (c) { return c.value; }).join(',');
        }
        function saveClasses() {
            postForm(url, { action: 'AddClassesByExid', exid: current[0], clids: checked('clid') }, function (text) {
                $('msg').innerHTML = text == '0' ? '参考班级已保存，请生成参考学生' : '保存失败';
            });
        }
        function call(action) {
            postForm(url, { action: action, exid: current[0] }, function (text) {
                $('msg').innerHTML = text == '0' ? '完成' : '操作失败';
                loadStudents();
            });
        }
        function loadStudents() {
            postForm(url, { action: 'GetStudentsByExid', exid: current[0], clid: '' }, function (text) {
                var parts = text.split('|');
                $('students').innerHTML = '';
                [parseArray(parts[0]), parseArray(parts[1])].forEach(function (rows, quit) {
                    rows.forEach(function (s) {
                        var tr = document.createElement('tr');
                        tr.innerHTML = '<td><input type="checkbox" name="stid" value="' + s[0] + '" /></td><td>' + s.slice(1).join('</td><td>') + '</td><td>' + (quit ? '退出考试' : '参考') + '</td>';
                        $('students').appendChild(tr);
                    });
                });
            });
        }
        function quitOrJoin(action) {
            postForm(url, { action: action, exid: current[0], stids: checked('stid') }, function (text) {
                $('msg').innerHTML = text == '0' ? '完成' : '操作失败';
                loadStudents();
            });
        }
        function loadRefSubjects() {
            if ($('refexid').value == '') { $('subname').innerHTML = '<option value="">无</option>'; return; }
            postForm(url, { action: 'GetSubListByExid', exid: $('refexid').value }, function (text) {
                var html = parseArray(text).map(function (s) { return '<option>' + s[1] + '</option>'; }).join('');
                postForm('/Pages/HttpHandler/CompositesubList.ashx', { action: 'GetCompositesubByExid', exid: $('refexid').value }, function (text) {
                    $('subname').innerHTML = html + parseArray(text).map(function (n) { return '<option>' + n + '</option>'; }).join('');
                });
            });
        }
        var generateMessages = { 0: '考号已生成', 1: '每考场人数应为1到99', 3: '没有参考学生', 4: '考场数超过99' };
        function generate() {
            postForm(url, { action: 'GenerateExamineeNumber', exid: current[0], refexid: $('refexid').value, subname: $('subname').value,
                roomcapacity: $('roomcapacity').value, prefix: $('prefix').value }, function (text) {
                $('msg').innerHTML = generateMessages[text] || '生成失败';
                loadStudents();
            });
        }
        function dialog(page) {
            $('dialogFrame').style.display = '';
            $('dialogFrame').src = '/Pages/IframePages/' + page;
        }
        show(first, <%= RecordCount %>);
    </script>
</body>
</html>
