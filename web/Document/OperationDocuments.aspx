<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OperationDocuments.aspx.cs" Inherits="Document_OperationDocuments" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文档类别</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="TreeView1" runat="server" />
    </form>
</body>
</html>
