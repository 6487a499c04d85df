<%@ WebHandler Language="C#" CodeBehind="Setup.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.Setup" %>
