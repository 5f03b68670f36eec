<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Errors.aspx.cs" Inherits="Errors" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>出错</title>
</head>
<body>
    <form id="form1" runat="server">系统出错，请与系统管理员联系！</form>
</body>
</html>
