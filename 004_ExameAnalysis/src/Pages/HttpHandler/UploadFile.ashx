<%@ WebHandler Language="C#" CodeBehind="UploadFile.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.UploadFile" %>
