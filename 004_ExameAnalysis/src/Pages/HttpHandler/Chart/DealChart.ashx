<%@ WebHandler Language="C#" CodeBehind="DealChart.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.Chart.DealChart" %>
