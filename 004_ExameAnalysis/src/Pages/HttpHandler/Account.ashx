<%@ WebHandler Language="C#" CodeBehind="Account.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.Account" %>
