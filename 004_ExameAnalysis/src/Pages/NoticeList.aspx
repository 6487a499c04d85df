<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.NoticeList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>公告</title></head>
<body>
    <h4>公告（共 <%= RecordCount %> 条）</h4>
    <asp:Repeater ID="Repeater1" runat="server">
        <ItemTemplate>
            <div><b><%# Eval("Title") %></b> <small><%# Eval("PostDate", "{0:yyyy-MM-dd HH:mm}") %> <%# Eval("UserId") %></small>
            <p><%# Eval("Remark") %></p></div>
        </ItemTemplate>
    </asp:Repeater>
</body>
</html>
