<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="notApproved.aspx.cs" Inherits="myWorks_notApproved" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>退回文件</title>
    <script type="text/javascript">
        function px(id, t) { window.open('checkApproveWords.aspx?id=' + id + '&type=' + t, '', 'width=640,height=400'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div>
            <asp:Label ID="lbl_state" runat="server" ForeColor="Red" />
            <asp:Label ID="Label3" runat="server" />
        </div>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="False" AllowPaging="True"
            OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound">
            <Columns>
                <asp:BoundField DataField="fileno" HeaderText="文件编号" />
                <asp:BoundField DataField="fname" HeaderText="文件名称" />
                <asp:BoundField DataField="version" HeaderText="版本" />
                <asp:BoundField DataField="filestate" HeaderText="状态" />
                <asp:BoundField DataField="people" HeaderText="编制人" />
                <asp:TemplateField HeaderText="退回人">
                    <ItemTemplate><%# GetUname(Eval("leaderid")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="审核人">
                    <ItemTemplate><%# getChecker(Eval("fileno")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="批准人">
                    <ItemTemplate><%# getApprover(Eval("fileno")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="leaderword" HeaderText="意见" />
                <asp:TemplateField HeaderText="审核意见">
                    <ItemTemplate><asp:LinkButton ID="linkb_checkleaderwords" runat="server" Text="查看" ValidationGroup='<%# Eval("fid") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="批准意见">
                    <ItemTemplate><asp:LinkButton ID="linkb_checkleaderwords2" runat="server" Text="查看" ValidationGroup='<%# Eval("fid") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="重新提交">
                    <ItemTemplate><a href='../Document/CreateFile.aspx?id=<%# Eval("id") %>' onclick="window.open(this.href, '', 'width=800,height=600'); return false;">重新提交</a></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="删除">
                    <ItemTemplate><asp:ImageButton ID="ImageButton2" runat="server" AlternateText="删除" CommandName='<%# Eval("fileno") %>' OnClick="ImageButton2_Click" /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
