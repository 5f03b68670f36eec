<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="relatedGrid.aspx.cs" Inherits="Document_relatedGrid" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>相关文件</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            类别：<%= getTreeName() %>
            <asp:Button ID="Button1" runat="server" Text="添加为相关文件" OnClick="Button1_Click" />
            <asp:Label ID="lblState" runat="server" Visible="false" />
        </div>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" AllowPaging="True"
            OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
            <Columns>
                <asp:BoundField DataField="文件编号" HeaderText="文件编号" />
                <asp:BoundField DataField="文件名称" HeaderText="文件名称" />
                <asp:BoundField DataField="编制部门" HeaderText="编制部门" />
                <asp:TemplateField HeaderText="编制人">
                    <ItemTemplate><%# getUname(Eval("编制人")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="版本号" HeaderText="版本号" />
                <asp:BoundField DataField="编制日期" HeaderText="编制日期" />
                <asp:TemplateField HeaderText="选择">
                    <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" ValidationGroup='<%# Eval("文件编号") %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
