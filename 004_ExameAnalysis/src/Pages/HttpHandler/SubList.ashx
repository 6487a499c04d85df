<%@ WebHandler Language="C#" CodeBehind="SubList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.SubList" %>
