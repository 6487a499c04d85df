<%@ WebHandler Language="C#" CodeBehind="QuestionList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.QuestionList" %>
