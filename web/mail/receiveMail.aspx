<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="receiveMail.aspx.cs" Inherits="mail_receiveMail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>收件箱</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" EnableViewState="False" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="uname" HeaderText="发件人" />
                <asp:TemplateField HeaderText="主题">
                    <ItemTemplate><a href='checkMail.aspx?id=<%# Eval("id") %>&amp;pg=1' onclick="window.open(this.href, '', 'width=640,height=480'); return false;"><%# Eval("topic") %></a></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="cdate" HeaderText="日期" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><%# Convert.ToBoolean(Eval("reads")) ? "已读" : "未读" %></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
