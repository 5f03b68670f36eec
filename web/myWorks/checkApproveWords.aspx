<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="checkApproveWords.aspx.cs" Inherits="myWorks_checkApproveWords" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>审批意见</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            文件编号：<asp:Label ID="lbl_fileno" runat="server" /><br />
            文件名称：<asp:Label ID="lbl_fname" runat="server" />
        </div>
        <%= str %>
    </form>
</body>
</html>
