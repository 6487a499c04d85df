<%@ WebHandler Language="C#" CodeBehind="StuList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.StuList" %>
