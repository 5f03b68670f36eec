<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="toDo.aspx.cs" Inherits="SystemManagement_toDo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>待办事项</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div>待办事项：<asp:Label ID="lbl_db" runat="server" /> 条</div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="False" AllowPaging="True"
            OnPageIndexChanging="GridView1_PageIndexChanging1" OnDataBound="GridView1_DataBound">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate>
                        <asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="True" OnCheckedChanged="CheckBox2_CheckedChanged" />
                    </HeaderTemplate>
                    <ItemTemplate>
                        <asp:CheckBox ID="CheckBox3" runat="server" ValidationGroup='<%# Eval("id") %>' AutoPostBack="True" OnCheckedChanged="CheckBox3_CheckedChanged" />
                        <asp:Label ID="Label1" runat="server" Text='<%# Eval("id") %>' Visible="False" />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="发件人">
                    <ItemTemplate><%# GetUname(Eval("senderId")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:HyperLinkField DataTextField="topic" HeaderText="主题" DataNavigateUrlFields="id" DataNavigateUrlFormatString="checkMail.aspx?id={0}&pg=2" Target="_blank" />
                <asp:TemplateField HeaderText="内容">
                    <ItemTemplate><%# GetContents30(Eval("contents")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="cdate" HeaderText="日期" />
                <asp:TemplateField HeaderText="紧急">
                    <ItemTemplate><%# Getjj(Eval("urgent")) %></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Button ID="Button6" runat="server" Text="标记为已办" OnClick="Button6_Click" />
    </form>
</body>
</html>
