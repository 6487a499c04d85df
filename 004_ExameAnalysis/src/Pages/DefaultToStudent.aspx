<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="DefaultToStudent.aspx.cs" Inherits="ExameAnalysis.Pages.DefaultToStudent" %>
