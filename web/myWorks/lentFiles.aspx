<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="lentFiles.aspx.cs" Inherits="myWorks_lentFiles" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>借阅文件</title>
    <script type="text/javascript">
        function ssx(id, t) { window.open('../myapp/checkLeaderWord2.aspx?id=' + id, '', 'width=640,height=400'); }
        function df(id) { window.open('../myapp/downfile.aspx?tblName=vtfile&id=' + id, '', 'width=675,height=130,top=260,left=300'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div>
            状态：<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="True" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
            <asp:Label ID="lblstate" runat="server" ForeColor="Red" />
        </div>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" EnableViewState="False" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" AllowPaging="True"
            OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
            <Columns>
                <asp:BoundField DataField="fileno" HeaderText="文件编号" />
                <asp:BoundField DataField="fname" HeaderText="文件名称" />
                <asp:TemplateField HeaderText="状态">
                    <ItemTemplate><asp:Label ID="lbl_state" runat="server" Text='<%# Eval("state") %>' ToolTip='<%# getDownload(Eval("id")) %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="adate" HeaderText="申请日期" />
                <asp:BoundField DataField="edate" HeaderText="到期日期" />
                <asp:TemplateField HeaderText="审批人">
                    <ItemTemplate><%# getApproverName(Eval("approverid")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="下载">
                    <ItemTemplate><asp:LinkButton ID="linkb_download" runat="server" Text="下载" Visible="False" ValidationGroup='<%# getFid(Eval("fileno")) %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="审批意见">
                    <ItemTemplate><asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="查看" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" CommandName='<%# Eval("id") %>' OnClick="ImageButton2_Click" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
