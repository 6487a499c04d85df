<%@ WebHandler Language="C#" CodeBehind="AyList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.AyList" %>
