<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="DetfaultToExaminationMaster.aspx.cs" Inherits="ExameAnalysis.Pages.DetfaultToExaminationMaster" %>
