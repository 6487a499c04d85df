<%@ WebHandler Language="C#" CodeBehind="ImportState.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.ImportState" %>
