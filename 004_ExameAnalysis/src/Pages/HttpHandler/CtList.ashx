<%@ WebHandler Language="C#" CodeBehind="CtList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.CtList" %>
