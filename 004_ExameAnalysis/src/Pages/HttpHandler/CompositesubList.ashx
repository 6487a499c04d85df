<%@ WebHandler Language="C#" CodeBehind="CompositesubList.ashx.cs" Class="ExameAnalysis.Pages.HttpHandler.CompositesubList" %>
