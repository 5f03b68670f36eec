<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="myApp.aspx.cs" Inherits="myApp_myApp" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>我的申请</div>
    </form>
</body>
</html>
