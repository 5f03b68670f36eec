<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="selectFileFolder.aspx.cs" Inherits="Document_selectFileFolder" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>选择类别</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="TreeView1" runat="server" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged1" />
        <asp:Button ID="Button1" runat="server" Text="确定" OnClick="Button1_Click" />
    </form>
</body>
</html>
