<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="updateApp.aspx.cs" Inherits="myApp_updateApp" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>修改申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Label ID="Label2" runat="server" ForeColor="Red" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="chk_id" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="fileno" HeaderText="文件编号" />
                <asp:BoundField DataField="fname" HeaderText="文件名称" />
                <asp:BoundField DataField="version" HeaderText="版本号" />
                <asp:BoundField DataField="filestate" HeaderText="文件状态" />
                <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# GetUname(Eval("people")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="cdate" HeaderText="创建日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="修改批准人"><ItemTemplate><%# GetUname(Eval("updateapprover")) %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <%-- the category's files once grid1Bind has given treeid; none before (non-administrators) --%>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtonepdm %>"
            SelectCommand="SELECT [fileno], [fname], [id], [version], [filestate],[people],[cdate],updateapprover FROM [vtFile] WHERE (([fileState] = '已归档文件') AND ([treeid] = @treeid)) order by [id] desc">
            <SelectParameters><asp:Parameter Name="treeid" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:Button ID="button1" runat="server" Text="申请修改" OnClick="button1_Click" />
        <asp:Button ID="Button4" runat="server" Text="重置" OnClick="Button4_Click" />
        <asp:Label ID="Label3" runat="server" Visible="false" />
        <asp:Panel ID="Panel1" runat="server" Visible="false">
            <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
            <asp:GridView ID="GridView2" runat="server" DataSourceID="SqlDataSource2" AutoGenerateColumns="false" OnDataBound="GridView2_DataBound">
                <Columns>
                    <asp:TemplateField>
                        <ItemTemplate><asp:CheckBox ID="chk_selected_id" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField HeaderText="序号"><ItemTemplate><asp:Label ID="Label2" runat="server" Text='<%# Eval("id") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="fileno" HeaderText="文件编号" />
                    <asp:BoundField DataField="fname" HeaderText="文件名称" />
                    <asp:BoundField DataField="version" HeaderText="版本号" />
                    <asp:BoundField DataField="filestate" HeaderText="文件状态" />
                    <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# GetUname(Eval("people")) %></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="cdate" HeaderText="创建日期" DataFormatString="{0:yyyy-MM-dd}" />
                </Columns>
            </asp:GridView>
            <asp:SqlDataSource ID="SqlDataSource2" runat="server">
                <%-- no query set: select nothing (Mono runs an empty SelectCommand) --%>
                <SelectParameters><asp:ControlParameter Name="SelectCommand" ControlID="SqlDataSource2" PropertyName="SelectCommand" /></SelectParameters>
            </asp:SqlDataSource>
            申请理由：<asp:TextBox ID="TextBox1" runat="server" TextMode="MultiLine" /><br />
            <asp:CheckBox ID="CheckBox4" runat="server" Text="同时发送邮件通知" />
            <asp:Button ID="Button3" runat="server" Text="提交申请" OnClick="Button3_Click" />
            <asp:Button ID="Button2" runat="server" Text="取消" OnClick="Button2_Click1" />
            <asp:Label ID="Label4" runat="server" ForeColor="Red" />
        </asp:Panel>
    </form>
</body>
</html>
