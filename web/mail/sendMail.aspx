<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="sendMail.aspx.cs" Inherits="SystemManagement_Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>发送邮件</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" AllowPaging="True"
            OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
            <Columns>
                <asp:BoundField DataField="Uid" HeaderText="编号" />
                <asp:BoundField DataField="loginId" HeaderText="登录名" />
                <asp:BoundField DataField="Uname" HeaderText="姓名" />
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="True" OnCheckedChanged="CheckBox2_CheckedChanged" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="CheckBox3" runat="server" ValidationGroup='<%# Eval("loginId") %>' AutoPostBack="True" OnCheckedChanged="CheckBox3_CheckedChanged" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <div>
            收件人：<asp:TextBox ID="TextBox1" runat="server" ReadOnly="True" /><br />
            主题：<asp:TextBox ID="TextBox2" runat="server" />
            <asp:CheckBox ID="CheckBox1" runat="server" Text="紧急" /><br />
            内容：<asp:TextBox ID="TextBox3" runat="server" TextMode="MultiLine" /><br />
            附件：<asp:FileUpload ID="FileUpload1" runat="server" /><br />
            <asp:Button ID="Button1" runat="server" Text="发送" OnClick="Button1_Click" />
            <asp:Label ID="Label2" runat="server" ForeColor="Red" />
        </div>
    </form>
</body>
</html>
