<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Test.aspx.cs" Inherits="ExameAnalysis.Pages.Test" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>测试</title></head>
<body>
    <h3>测试</h3>
</body>
</html>
