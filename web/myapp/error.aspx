<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="error.aspx.cs" Inherits="myApp_error" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>错误</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>错误：<asp:Label ID="Label1" runat="server" ForeColor="Red" /></div>
    </form>
</body>
</html>
