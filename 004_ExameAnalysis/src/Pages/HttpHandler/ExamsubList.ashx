<%@ WebHandler Language="C#" CodeBehind="ExamsubList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.ExamsubList" %>
