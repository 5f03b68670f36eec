<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="selectFtpFolder.aspx.cs" Inherits="Document_selectFtpFolder" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选择FTP文件夹</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
