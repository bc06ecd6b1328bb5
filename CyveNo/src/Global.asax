<%@ Application Codebehind="Global.asax.cs" Inherits="CyveNo.Global" Language="C#" %>
