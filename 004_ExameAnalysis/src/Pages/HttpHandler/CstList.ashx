<%@ WebHandler Language="C#" CodeBehind="CstList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.CstList" %>
