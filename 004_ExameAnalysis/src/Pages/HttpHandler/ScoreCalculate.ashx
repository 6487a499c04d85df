<%@ WebHandler Language="C#" CodeBehind="ScoreCalculate.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.ScoreCalculate" %>
