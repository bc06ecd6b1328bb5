<%@ Page Title="LogOut" Language="C#" AutoEventWireup="true" CodeBehind="LogOut.aspx.cs" Inherits="CyveNo.Account.LogOut" %>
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
