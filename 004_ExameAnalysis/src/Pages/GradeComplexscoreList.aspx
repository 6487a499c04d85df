<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.GradeComplexscoreList" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>年级综合成绩</title></head>
<body>
    <!-- 年级综合成绩即在综合成绩页选择年级的班级与科目 -->
    <iframe src="/Pages/ComplexScoreList.aspx" frameborder="0" width="100%" height="800"></iframe>
</body>
</html>
