<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.ClassAcademicYearScoreReport" %>
<%@ Import Namespace="Entity" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%  // 所选年级(须是上面可选的年级)的班级
    IList<ClassInfo> classes = new List<ClassInfo>();
    int year;
    if (int.TryParse(Grade, out year) && GrOptions.Contains("value='" + year + "'")) BLL.ClBLL.Instance.GetList(ref classes, year, Ayinfo.Ayid); %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>学年总评</title><script src="/Scripts/common.js"></script></head>
<body>
    <h3>学年总评</h3>
    <div><%= Ayinfo.Ayname %>（<%= Year %>）</div>
    年级：<select id="grade" onchange="location.href = '?cgrade=' + this.value"><%= GrOptions %></select>
    班级：<select id="class"><% foreach (ClassInfo c in classes) { %><option value="<%= c.Clid %>"><%= c.Clname %></option><% } %></select>
    <input type="button" value="导出学年总评" onclick="exportReport()" />
    <iframe id="dialog" frameborder="0" width="100%" height="120"></iframe>
    <script>
        $('grade').value = '<%= classes.Count > 0 ? year.ToString() : "" %>';
        function exportReport() {
            if ($('class').value == '') { alert('请选择年级和班级'); return; }
            var q = { clid: $('class').value,
                clname: $('class').options[$('class').selectedIndex].text, grname: $('grade').options[$('grade').selectedIndex].text };
            var p = [];
            for (var k in q) p.push(k + '=' + encodeURIComponent(q[k]));
            $('dialog').src = '/Pages/IframePages/ExportAcademicYearScoreReport.aspx?' + p.join('&');
        }
    </script>
</body>
</html>
