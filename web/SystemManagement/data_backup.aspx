<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="data_backup.aspx.cs" Inherits="SystemManagement_data_backup" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>数据备份</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Button ID="btn_backup" runat="server" Text="手工备份" OnClick="btn_backup_Click" /><br />
                备份保存根目录：<asp:TextBox ID="txt_goalPath" runat="server" /><br />
                备份周期：<asp:DropDownList ID="dropd_period" runat="server">
                    <asp:ListItem>每天</asp:ListItem>
                    <asp:ListItem>每周</asp:ListItem>
                    <asp:ListItem>每月</asp:ListItem>
                </asp:DropDownList>
                保留天数：<asp:DropDownList ID="dropd_days" runat="server">
                    <asp:ListItem>1</asp:ListItem>
                    <asp:ListItem>3</asp:ListItem>
                    <asp:ListItem>7</asp:ListItem>
                    <asp:ListItem>15</asp:ListItem>
                    <asp:ListItem>30</asp:ListItem>
                </asp:DropDownList><br />
                自动备份：<input id="Radio1" type="radio" name="auto" runat="server" />是
                <input id="Radio2" type="radio" name="auto" runat="server" />否<br />
                <asp:Label ID="lbl_state" runat="server" ForeColor="Red" /><br />
                <asp:Button ID="btn_save" runat="server" Text="保存设置" OnClick="btn_save_Click" />
                <asp:UpdateProgress ID="UpdateProgress1" runat="server">
                    <ProgressTemplate>正在处理，请稍候……</ProgressTemplate>
                </asp:UpdateProgress>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
