<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="checkMail.aspx.cs" Inherits="mail_checkMail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>查看邮件</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="SqlDataSource2" runat="server">
            <SelectParameters><asp:SessionParameter Name="receiverId" SessionField="loginID" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:DetailsView ID="DetailsView1" runat="server" DataSourceID="SqlDataSource2" AutoGenerateRows="False">
            <Fields>
                <asp:TemplateField HeaderText="编号">
                    <ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="发件人">
                    <ItemTemplate><%# GetUname(Eval("senderId")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="topic" HeaderText="主题" />
                <asp:BoundField DataField="cdate" HeaderText="日期" />
                <asp:TemplateField HeaderText="紧急">
                    <ItemTemplate><%# Getjj(Eval("urgent")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="contents" HeaderText="内容" />
                <asp:TemplateField HeaderText="附件">
                    <ItemTemplate><%# Getattname(Eval("attId")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="下载附件">
                    <ItemTemplate><asp:LinkButton ID="LinkButton1" runat="server" Text='<%# Getattname2(Eval("attId")) %>' OnClick="LinkButton1_Click" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="打开附件">
                    <ItemTemplate>
                        <asp:LinkButton ID="LinkButton2" runat="server" Text="打开" OnClick="LinkButton2_Click" />
                        <asp:Label ID="Label5" runat="server" Text="没有附件" Visible="False" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Fields>
        </asp:DetailsView>
    </form>
</body>
</html>
