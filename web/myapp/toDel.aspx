<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="toDel.aspx.cs" Inherits="myApp_toDel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>销毁申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="Label2" runat="server" ForeColor="Red" />
        <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" AutoGenerateColumns="false" AllowPaging="true" OnPageIndexChanging="GridView1_PageIndexChanging" OnDataBound="GridView1_DataBound1">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate><asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged1" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="chk_id" runat="server" ValidationGroup='<%# Eval("id") %>' /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="fileno" HeaderText="文件编号" />
                <asp:BoundField DataField="fname" HeaderText="文件名称" />
                <asp:BoundField DataField="version" HeaderText="版本号" />
                <asp:BoundField DataField="filestate" HeaderText="文件状态" />
                <asp:TemplateField HeaderText="编制人"><ItemTemplate><%# GetUname(Eval("people")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="cdate" HeaderText="创建日期" DataFormatString="{0:yyyy-MM-dd}" />
                <asp:TemplateField HeaderText="销毁批准人"><ItemTemplate><%# GetUname(Eval("delapprover")) %></ItemTemplate></asp:TemplateField>
            </Columns>
        </asp:GridView>
        <%-- the category's files, for its file administrator only --%>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:vtonepdm %>"
            SelectCommand="SELECT [fname], [id], [fileno], [version], [filestate],[people],[cdate],delapprover FROM [vtFile] WHERE (([fileState] = '已归档文件') AND ([treeid] = @treeid) AND [treeid] IN (SELECT treeid FROM vtTree WHERE fileAdministrator = @loginid)) order by [id] desc">
            <SelectParameters>
                <asp:QueryStringParameter Name="treeid" QueryStringField="id" />
                <asp:SessionParameter Name="loginid" SessionField="loginid" />
            </SelectParameters>
        </asp:SqlDataSource>
        <asp:Button ID="button1" runat="server" Text="申请销毁" OnClick="button1_Click" />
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
