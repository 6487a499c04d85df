<%@ Application Codebehind="Global.asax.cs" Inherits="ExameAnalysis.Global" Language="C#" %>
