<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="updateVer.aspx.cs" Inherits="Document_updateVer" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件改版</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            <asp:Label ID="Label1" runat="server" Visible="false" ForeColor="Red" /><br />
            文件编号：<asp:TextBox ID="TextBox1" runat="server" ReadOnly="true" /><br />
            文件名称：<asp:TextBox ID="TextBox2" runat="server" ReadOnly="true" /><br />
            原版本号：<asp:TextBox ID="TxtOldVer" runat="server" ReadOnly="true" /><br />
            新版本号：<asp:TextBox ID="TextBox3" runat="server" /><br />
            修改人：<asp:TextBox ID="TxtPeople2" runat="server" ReadOnly="true" />
            <asp:DropDownList ID="DropDownList1" runat="server" /><br />
            最新文件：<input id="File1" type="file" runat="server" /><br />
            <asp:CheckBox ID="chk_sameName" runat="server" Text="允许文件名称改变" />
            <asp:CheckBox ID="chk_saveOld" runat="server" Text="删除旧版本" />
            <asp:CheckBox ID="chk_EAYes" runat="server" Text="改版后审批" OnCheckedChanged="CheckBox1_CheckedChanged" /><br />
            修改说明：<asp:TextBox ID="TxtMemo" runat="server" TextMode="MultiLine" /><br />
            <asp:Button ID="Button1" runat="server" Text="提交" OnClick="Button1_Click" />
            <asp:Button ID="Button2" runat="server" Text="关闭" OnClick="Button2_Click" />
        </div>
    </form>
</body>
</html>
