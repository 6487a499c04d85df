<%@ WebHandler Language="C#" CodeBehind="ExamList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.ExamList" %>
