<%@ WebHandler Language="C#" CodeBehind="SiList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.SiList" %>
