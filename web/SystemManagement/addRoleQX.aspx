<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="addRoleQX.aspx.cs" Inherits="SystemManagement_addRoleQX" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>角色文件权限</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel3" runat="server">
            <ContentTemplate>
                <asp:TreeView ID="TreeView1" runat="server" OnSelectedNodeChanged="TreeView1_SelectedNodeChanged" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                角色：<asp:Label ID="Label4" runat="server" />
                <asp:Label ID="Label1" runat="server" Text="文件分类：" /><asp:Label ID="Label2" runat="server" />
                <asp:TextBox ID="TextBox1" runat="server" /><br />
                <asp:CheckBox ID="chk_allXX" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="chk_allXX_CheckedChanged" /><br />
                文件：<asp:CheckBox ID="chk_reads" runat="server" Text="查看" />
                <asp:CheckBox ID="chk_adds" runat="server" Text="添加" />
                <asp:CheckBox ID="chk_download" runat="server" Text="下载" />
                <asp:CheckBox ID="chk_deletes" runat="server" Text="删除" />
                <asp:CheckBox ID="chk_lend" runat="server" Text="借阅" />
                <asp:CheckBox ID="chk_prints" runat="server" Text="打印" />
                <asp:CheckBox ID="chk_editOffice" runat="server" Text="在线编辑" />
                <asp:CheckBox ID="chk_attriUpdates" runat="server" Text="修改属性" /><br />
                附件：<asp:CheckBox ID="chk_attAdds" runat="server" Text="添加" />
                <asp:CheckBox ID="chk_attReads" runat="server" Text="查看" />
                <asp:CheckBox ID="chk_attDownload" runat="server" Text="下载" />
                <asp:CheckBox ID="chk_attPrints" runat="server" Text="打印" />
                <asp:CheckBox ID="chk_attDels" runat="server" Text="删除" /><br />
                版本：<asp:CheckBox ID="chk_verAdds" runat="server" Text="添加" />
                <asp:CheckBox ID="chk_verReads" runat="server" Text="查看" />
                <asp:CheckBox ID="chk_verDownload" runat="server" Text="下载" />
                <asp:CheckBox ID="chk_verPrints" runat="server" Text="打印" />
                <asp:CheckBox ID="chk_verDels" runat="server" Text="删除" /><br />
                图纸：<asp:CheckBox ID="chk_mapAdds" runat="server" Text="添加" />
                <asp:CheckBox ID="chk_mapDels" runat="server" Text="删除" /><br />
                相关文档：<asp:CheckBox ID="chk_relatedAdds" runat="server" Text="添加" />
                <asp:CheckBox ID="chk_relatedDels" runat="server" Text="删除" />
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Button ID="Button1" runat="server" Text="保存" OnClick="Button1_Click" />
                <asp:Label ID="Label3" runat="server" ForeColor="Red" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
