<%@ WebHandler Language="C#" CodeBehind="DealExcel.cs" Class="ExameAnalysis.Pages.HttpHandler.Excel.DealExcel" %>
