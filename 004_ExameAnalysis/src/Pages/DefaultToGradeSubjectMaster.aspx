<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="DefaultToGradeSubjectMaster.aspx.cs" Inherits="ExameAnalysis.Pages.DefaultToGradeSubjectMaster" %>
