<%@ WebHandler Language="C#" CodeBehind="Login.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.Login" %>
