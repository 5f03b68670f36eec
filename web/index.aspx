<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="index" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文档管理系统</title>
</head>
<body style="margin:0">
    <form id="form1" runat="server">
        <div style="background:#336699;color:#fff;padding:4px">
            <asp:Label ID="lbl_right" runat="server" /> <asp:Label ID="lbl_client" runat="server" />
            用户：<%= getUserName() %>（<%= getUserRole() %>）
        </div>
        <iframe name="top" src="top.aspx" style="width:100%;height:60px;border:0"></iframe>
        <iframe name="homeLeft" src="Document/OperationDocuments.aspx" style="width:20%;height:600px;border:0"></iframe><iframe name="homeRight" src="Home.aspx" style="width:79%;height:600px;border:0"></iframe>
    </form>
</body>
</html>
