<%@ Page Title="Sign in" Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="CyveNo.Account.Login" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>Sign in</title>
</head>
<body>
    <asp:PlaceHolder runat="server"><script src="<%= ResolveUrl("~/Scripts/cyveno.js") %>"></script></asp:PlaceHolder>
    <form id="form1" runat="server">
        <h1>Sign in</h1>
        <div id="msg" class="msg"></div>
        <asp:Panel ID="pnlMerchant" runat="server">
            <p><label>Institution code <asp:TextBox ID="txtMerhantCode" runat="server" /></label></p>
        </asp:Panel>
        <p><label>E-mail <asp:TextBox ID="txtUsername" runat="server" /></label></p>
        <p><label>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></label></p>
        <p><label><input type="checkbox" id="chbRememberMe" runat="server" /> Remember me</label></p>
        <p><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="ProcessLogin" /></p>
        <p><a href="<%= ResolveUrl("~/Account/ForgotPassword") %>">Forgot password?</a></p>
    </form>
</body>
</html>
