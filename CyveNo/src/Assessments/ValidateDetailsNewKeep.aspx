<%@ Page Title="Assessment Details" Language="C#" MasterPageFile="~/SiteBlank.Master" AutoEventWireup="true" CodeBehind="ValidateDetailsNewKeep.aspx.cs" Inherits="CyveNo.Assessments.ValidateDetailsNewKeep" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <p><a href="<%= ResolveUrl("~/Assessments/Validate") %>">Assessments awaiting validation</a></p>
</asp:Content>
