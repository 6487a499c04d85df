<%@ WebHandler Language="C#" CodeBehind="TcList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.TcList" %>
