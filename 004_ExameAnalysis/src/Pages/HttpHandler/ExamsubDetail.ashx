<%@ WebHandler Language="C#" CodeBehind="ExamsubDetail.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.ExamsubDetail" %>
