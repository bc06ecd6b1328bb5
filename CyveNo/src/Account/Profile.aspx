<%@ Page Title="My Profile" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Profile.aspx.cs" Inherits="CyveNo.Account.Profile" %>
<%@ Import Namespace="CyveNo.Core.Extensions" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>My Profile</h1>
    <table>
        <tr><th>Name</th><td><%= HttpUtility.HtmlEncode(GetUser.Fullname) %></td></tr>
        <tr><th>Username</th><td><%= HttpUtility.HtmlEncode(GetUser.Username) %></td></tr>
        <tr><th>E-mail</th><td><%= HttpUtility.HtmlEncode(GetUser.EmailAddress) %></td></tr>
        <tr><th>Phone</th><td><%= HttpUtility.HtmlEncode(GetUser.PhoneNo) %></td></tr>
    </table>
    <h2>Revenue offices</h2>
    <ul>
        <asp:Repeater ID="rpRevenueOffices" runat="server">
            <ItemTemplate><li><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("Name"))) %></li></ItemTemplate>
        </asp:Repeater>
    </ul>
    <p><a href="<%= ResolveUrl(CyveNo.Core.PageRedirectionUrl.ChangePassword) %>/<%= HttpUtility.UrlEncode(GetUser.UserId.ToString().ToBase64String()) %>">Change password</a></p>
</asp:Content>
