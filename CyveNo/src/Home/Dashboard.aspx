<%@ Page Title="Dashboard" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Dashboard.aspx.cs" Inherits="CyveNo.Home.Dashboard" %>
<asp:Content ID="Main" ContentPlaceHolderID="ContentSection" runat="server">
    <h1>Dashboard</h1>
    <asp:PlaceHolder ID="plPayerSummary" runat="server">
        <h2>Current fiscal year (your offices / total)</h2>
        <table border="1">
            <asp:Repeater ID="rpDashboard" runat="server">
                <ItemTemplate>
                    <tr>
                        <td><span class="<%# Eval("Icon") %>"></span> <a href="<%# ResolveUrl(Convert.ToString(Eval("Url"))) %>"><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("Name"))) %></a></td>
                        <td><%# Eval("Count") %> / <%# Eval("TotalCount") %></td>
                    </tr>
                </ItemTemplate>
            </asp:Repeater>
        </table>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="phPendingTaskSummary" runat="server">
        <h2>Pending tasks</h2>
        <ul>
            <asp:Repeater ID="rpEmployerAnnualReturnsValidation" runat="server">
                <ItemTemplate>
                    <li><a href="<%# Eval("Url") %>"><%# HttpUtility.HtmlEncode(Convert.ToString(Eval("Name"))) %></a>: <%# Eval("Value") %></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </asp:PlaceHolder>
    <h2>Links</h2>
    <ul>
        <li><a href="<%= ProfileUrl %>">My profile</a></li>
        <% if (!string.IsNullOrWhiteSpace(PaymentOnlineUrl)) { %><li><a href="<%= PaymentOnlineUrl %>">Pay online</a></li><% } %>
        <% if (!string.IsNullOrWhiteSpace(PaymentNormalizationUrl)) { %><li><a href="<%= PaymentNormalizationUrl %>">Payment normalisation</a></li><% } %>
    </ul>
</asp:Content>
