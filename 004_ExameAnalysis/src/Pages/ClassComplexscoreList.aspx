<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.ClassComplexscoreList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>班级综合成绩</title></head>
<body>
    <!-- 班级综合成绩即在综合成绩页选择班级的班级与科目 -->
    <iframe src="/Pages/ComplexScoreList.aspx" frameborder="0" width="100%" height="800"></iframe>
</body>
</html>
