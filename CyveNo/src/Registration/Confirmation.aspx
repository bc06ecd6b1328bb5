<%@ Page Title="Registration Confirmation" Language="C#" AutoEventWireup="true" CodeBehind="Confirmation.aspx.cs" Inherits="CyveNo.Registration.Confirmation" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Registration Confirmation</title>
</head>
<body>
    <asp:PlaceHolder runat="server"><script src="<%= ResolveUrl("~/Scripts/cyveno.js") %>"></script></asp:PlaceHolder>
    <form id="form1" runat="server">
        <h1>Registration Confirmation</h1>
        <div id="msg" class="msg"></div>
        <asp:PlaceHolder ID="phConfirmationForm" runat="server">
            <% if (UserDetail != null) { %>
            <table>
                <tr><th>Name</th><td><%= HttpUtility.HtmlEncode(PayerName) %></td></tr>
                <tr><th>UTIN</th><td><%= HttpUtility.HtmlEncode(PayerUtin) %></td></tr>
                <tr><th>Type</th><td><%= PayerType == "O" ? "Organisation" : "Individual" %></td></tr>
                <tr><th>Status</th><td class="<%= StatusStyleClass %>"><%= HttpUtility.HtmlEncode(StatusMessage) %></td></tr>
            </table>
            <% } %>
            <p><asp:Button ID="btnFinish" runat="server" Text="Finish" OnClick="OnBtnFinish" /></p>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="phConfirmationSuccessful" runat="server" Visible="false">
            <p>The registration has been saved.</p>
        </asp:PlaceHolder>
    </form>
</body>
</html>
