<%@ WebHandler Language="C#" CodeBehind="NoticeList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.NoticeList" %>
