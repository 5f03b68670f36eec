<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="noRight.aspx.cs" Inherits="noRight" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>没有权限</title>
</head>
<body>
    <form id="form1" runat="server">您没有此项操作的权限！</form>
</body>
</html>
