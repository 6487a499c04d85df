<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StuList.aspx.cs" Inherits="ExameAnalysis.Pages.StuList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学生</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学生 - <%= GradeName %></h3>
    年级：<select id="grade" onchange="location.href='?grade='+this.value"><%= GrOptions %></select>
    班级：<select id="clid" onchange="load(1)"><option value="">全部班级</option><%= ClassOpt %></select>
    学号：<input id="qcode" size="8" /> 姓名：<input id="qname" size="8" /> <input type="button" value="查询" onclick="load(1)" />
    <input type="button" value="导入学生" onclick="dialog('ImportStudent')" /> <input type="button" value="导出学生" onclick="dialog('ExportStudent')" />
    <table border="1" cellspacing="0" cellpadding="4" style="margin-top:8px">
        <thead><tr><th></th><th>学号</th><th>姓名</th><th>性别</th><th>生日</th><th>入学年份</th><th>状态</th><th>序号</th><th>电话</th><th>地址</th><th>班级</th><th>备注</th><th></th></tr></thead>
        <tbody id="rows">
        <asp:Repeater ID="Repeater1" runat="server"><ItemTemplate>
            <tr><td><input type="checkbox" value="<%# Eval("Stid") %>" data-clid="<%# Eval("Clinfo.Clid") %>" /></td><td><%# Eval("Stcode") %></td><td><%# Eval("Stname") %></td>
            <td><%# Eval("Sex") %></td><td><%# Eval("Birthday", "{0:yyyy-MM-dd}") %></td><td><%# Eval("Startyear") %></td><td><%# (int)Eval("Status") == 0 ? "在校" : "离校" %></td>
            <td><%# Eval("Seq") %></td><td><%# Eval("Tel") %></td><td><%# Eval("Addr") %></td><td><%# Eval("Clinfo.Clname") %></td><td><%# Eval("Remark") %></td>
            <td><a href="javascript:void(0)" onclick="edit(this)">编辑</a></td></tr>
        </ItemTemplate></asp:Repeater>
        </tbody>
    </table>
    <div id="pager"></div>
    <p>
        <input type="button" value="删除所选" onclick="del()" />
        转到班级：<select id="toclid"><%= ClassOpt %></select> 备注：<input id="shiftremark" />
        <input type="button" value="转班" onclick="shift()" /> <a href="/Pages/ShiftClassStudentList.aspx">转班记录</a>
    </p>
    <table>
        <tr><td>学号：</td><td><input id="stcode" /><input type="hidden" id="stid" /></td><td>姓名：</td><td><input id="stname" /></td></tr>
        <tr><td>性别：</td><td><select id="sex"><option>男</option><option>女</option></select></td><td>生日：</td><td><input id="birthday" placeholder="yyyy-MM-dd" /></td></tr>
        <tr><td>入学年份：</td><td><input id="startyear" value="<%= Grade %>" /></td><td>状态：</td><td><select id="status"><option value="0">在校</option><option value="1">离校</option></select></td></tr>
        <tr><td>序号：</td><td><input id="seq" /></td><td>电话：</td><td><input id="tel" /></td></tr>
        <tr><td>地址：</td><td><input id="addr" /></td><td>班级：</td><td><select id="fclid"><%= ClassOpt %></select></td></tr>
        <tr><td>备注：</td><td colspan="3"><input id="remark" size="40" /></td></tr>
        <tr><td></td><td colspan="3"><input type="button" value="新增" onclick="save('add')" /> <input type="button" value="保存修改" onclick="save('edit')" /></td></tr>
    </table>
    <div id="msg" style="color:red"></div>
    <iframe id="dlg" style="display:none;width:600px;height:220px"></iframe>
    <script>
        var handler = '/Pages/HttpHandler/StuList.ashx', grade = '<%= Grade %>', pageSize = <%= PageSize %>, fields = ['stcode', 'stname', 'sex', 'birthday', 'startyear', 'status', 'seq', 'tel', 'addr', 'remark'];
        var messages = { add: { 0: '已新增', 1: '学号已存在', 2: '保存失败' }, edit: { 0: '已保存', 1: '没有这个学生（学号不能修改）', 2: '保存失败' },
            Delete: { 0: '已删除', 1: '所选学生已参加考试，不能删除', 2: '删除失败' }, ShiftClass: { 0: '已转班', 1: '转班失败' } };
        function load(pageIndex) {
            postForm(handler, { action: 'getpaged', pageIndex: pageIndex, pageSize: pageSize, grade: grade, clid: $('clid').value,
                stcode: $('qcode').value, stname: $('qname').value }, function (text) {
                var paged = parsePaged(text), html = '';
                paged.rows.forEach(function (r) {
                    html += '<tr><td><input type="checkbox" value="' + r[0] + '" data-clid="' + r[10] + '" /></td><td>' + r[1] + '</td><td>' + r[2]
                        + '</td><td>' + r[3] + '</td><td>' + r[4] + '</td><td>' + r[5] + '</td><td>' + r[6] + '</td><td>' + r[7] + '</td><td>' + r[8]
                        + '</td><td>' + r[9] + '</td><td>' + r[11] + '</td><td>' + r[12] + '</td><td><a href="javascript:void(0)" onclick="edit(this)">编辑</a></td></tr>';
                });
                $('rows').innerHTML = html;
                pager($('pager'), pageIndex, pageSize, paged.count, load);
            });
        }
        function checked() {
            var ids = [], boxes = $('rows').getElementsByTagName('input');
            for (var i = 0; i < boxes.length; i++) if (boxes[i].checked) ids.push(boxes[i].value);
            return ids.join(',');
        }
        function edit(a) {
            var tr = a.parentNode.parentNode, box = tr.getElementsByTagName('input')[0];
            $('stid').value = box.value;
            $('fclid').value = box.getAttribute('data-clid');
            $('fclid').disabled = true; // 编辑不改班级（转班另做），班级只在新增时选
            for (var i = 0; i < fields.length; i++) {
                var text = tr.cells[[1, 2, 3, 4, 5, 6, 7, 8, 9, 11][i]].innerText.trim();
                $(fields[i]).value = fields[i] == 'status' ? (text == '离校' ? '1' : '0') : text;
            }
        }
        function done(action, text) { $('msg').innerHTML = messages[action][text] || '操作失败'; load(1); }
        function save(action) {
            var data = { action: action, stid: $('stid').value, grade: grade, clid: $('fclid').value };
            fields.forEach(function (f) { data[f] = $(f).value; });
            postForm(handler, data, function (text) { $('fclid').disabled = false; done(action, text); });
        }
        function del() {
            if (checked() == '' || !confirm('删除所选学生？')) return;
            postForm(handler, { action: 'Delete', stids: checked() }, function (text) { done('Delete', text); });
        }
        function shift() {
            if (checked() == '') return;
            postForm(handler, { action: 'ShiftClass', ayid: '<%= Ayinfo.Ayid %>', stids: checked(), clid: $('toclid').value,
                remark: $('shiftremark').value }, function (text) { done('ShiftClass', text); });
        }
        function dialog(page) {
            var cl = $('clid');
            if (page == 'ImportStudent' && cl.value == '') { $('msg').innerHTML = '请先选择要导入的班级'; return; }
            $('dlg').src = '/Pages/IframePages/' + page + '.aspx?ayid=<%= Ayinfo.Ayid %>&year=' + grade + '&grname=' + encodeURIComponent('<%= GradeName %>')
                + '&clid=' + cl.value + '&clname=' + encodeURIComponent(cl.value == '' ? '' : cl.options[cl.selectedIndex].text);
            $('dlg').style.display = '';
        }
        pager($('pager'), 1, pageSize, <%= RecordCount %>, load);
    </script>
</body>
</html>
