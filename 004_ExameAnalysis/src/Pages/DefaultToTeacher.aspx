<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="DefaultToTeacher.aspx.cs" Inherits="ExameAnalysis.Pages.DefaultToTeacher" %>
