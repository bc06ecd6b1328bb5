<%@ Page Title="New Agent" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="New.aspx.cs" Inherits="CyveNo.Registration.Agent.New" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Register a tax agent</h1>
    <p>Registration is done on the state registration portal; the record comes back here when it is confirmed.</p>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.NewAgentPopUp) %>">Open the registration portal</a></p>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ViewAgents) %>">Back to list</a></p>
</asp:Content>
