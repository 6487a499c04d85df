<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="DefaultToSchoolMaster.aspx.cs" Inherits="ExameAnalysis.Pages.DefaultToSchoolMaster" %>
