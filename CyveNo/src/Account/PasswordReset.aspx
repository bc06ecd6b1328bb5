<%@ Page Title="PasswordReset" Language="C#" AutoEventWireup="true" CodeBehind="PasswordReset.aspx.cs" Inherits="CyveNo.Account.PasswordReset" %>
<!DOCTYPE html>
<html lang="en">
<head runat="server">
    <meta charset="utf-8" />
    <title>CyveNo</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>Redirecting&hellip;</p>
    </form>
</body>
</html>
