<%@ Page Title="Account Activation" Language="C#" AutoEventWireup="true" CodeBehind="AccountActivation.aspx.cs" Inherits="CyveNo.Account.AccountActivation" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Account Activation</title>
</head>
<body>
    <asp:PlaceHolder runat="server"><script src="<%= ResolveUrl("~/Scripts/cyveno.js") %>"></script></asp:PlaceHolder>
    <form id="form1" runat="server">
        <h1>Account Activation</h1>
        <div id="msg" class="msg"></div>
        <asp:PlaceHolder ID="phActivation" runat="server" Visible="false">
            <p><%= HttpUtility.HtmlEncode(GetItem != null ? GetItem.Fullname + " (" + GetItem.EmailAddress + ")" : "") %></p>
            <p><label>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></label></p>
            <p><label>Confirm password <asp:TextBox ID="txtPassword2" runat="server" TextMode="Password" /></label></p>
            <p><asp:Button ID="btnUserActivation" runat="server" Text="Activate" OnClick="ProcessUserActivation" /></p>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="phActivationSuccessful" runat="server" Visible="false">
            <p>Your account has been activated.</p>
            <p><a href="<%= ResolveUrl("~/Account/Login") %>">Sign in</a></p>
        </asp:PlaceHolder>
    </form>
</body>
</html>
