<%@ WebHandler Language="C#" CodeBehind="ClassList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.ClassList" %>
