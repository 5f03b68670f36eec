<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="showLocal.aspx.cs" Inherits="showLocal" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>选择文件夹</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="TreeView1" runat="server" ExpandDepth="1" OnTreeNodePopulate="TreeView1_TreeNodePopulate"
            OnTreeNodeExpanded="TreeView1_TreeNodeExpanded" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
    </form>
</body>
</html>
