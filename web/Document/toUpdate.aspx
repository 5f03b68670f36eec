<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="toUpdate.aspx.cs" Inherits="Document_toUpdate" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件改版</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" EnableViewState="False" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False">
            <Columns>
                <asp:BoundField DataField="fileno" HeaderText="文件编号" />
                <asp:BoundField DataField="fname" HeaderText="文件名称" />
                <asp:BoundField DataField="cdate" HeaderText="申请日期" />
                <asp:BoundField DataField="uname" HeaderText="审批人" />
                <asp:BoundField DataField="adate" HeaderText="审批日期" />
                <asp:TemplateField HeaderText="改版">
                    <ItemTemplate><a href='updateVer.aspx?id=<%# Eval("id") %>' onclick="window.open(this.href, '', 'width=640,height=480'); return false;">改版</a></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
