<%@ Page Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" Inherits="ExameAnalysis.Pages.DefaultToHeadTeacher" %>
