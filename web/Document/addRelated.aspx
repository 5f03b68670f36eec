<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="addRelated.aspx.cs" Inherits="Document_addRelated" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加相关文件</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            文件编号：<asp:Label ID="Label1" runat="server" /><br />
            文件名称：<asp:Label ID="Label2" runat="server" /><br />
            <asp:TreeView ID="TreeView1" runat="server" />
            <asp:Button ID="Button1" runat="server" Text="关闭" OnClick="Button1_Click" />
        </div>
    </form>
</body>
</html>
