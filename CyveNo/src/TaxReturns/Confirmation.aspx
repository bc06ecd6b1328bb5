<%@ Page Title="Confirmation" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Confirmation.aspx.cs" Inherits="CyveNo.TaxReturns.Confirmation" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Confirmation</h1>
    <p class="<%= StatusStyleClass %>"><%= HttpUtility.HtmlEncode(GetItem.ResponseMessage) %></p>
    <p><%= HttpUtility.HtmlEncode(GetItem.Description) %></p>
    <% if (!string.IsNullOrWhiteSpace(GetItem.ReferenceNumber)) { %><p>Reference: <%= HttpUtility.HtmlEncode(GetItem.ReferenceNumber) %></p><% } %>
    <% if (ShowPrint) { %><p><a href="<%= HttpUtility.HtmlAttributeEncode(GetItem.ActionUrl) %>">Print</a></p><% } %>
    <% if (!string.IsNullOrWhiteSpace(GetItem.ReturnUrl)) { %><p><a href="<%= HttpUtility.HtmlAttributeEncode(GetItem.ReturnUrl) %>">Continue</a></p><% } %>
</asp:Content>
