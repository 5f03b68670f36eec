<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NoticeManagement.aspx.cs" Inherits="SystemManagement_NoticeManagement" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>公告管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" />
        <input id="output_name" type="hidden" runat="server" />
        <input id="output_sql" type="hidden" runat="server" />
        <div>
            <asp:ImageButton ID="img_open" runat="server" ImageUrl="Images/arrow_d.gif" ToolTip="展开查询面板" AlternateText="查询" OnClick="img_open_Click" />
            <asp:ImageButton ID="ImageButton3" runat="server" AlternateText="导出Excel" OnClick="ImageButton3_Click" />
            <asp:Label ID="lbl_state" runat="server" ForeColor="Red" />
        </div>
        <asp:Panel ID="Panel1" runat="server" Visible="false">
            <asp:DropDownList ID="dpdKeywords" runat="server">
                <asp:ListItem Value="theme">主题</asp:ListItem>
                <asp:ListItem Value="person">创建人</asp:ListItem>
                <asp:ListItem Value="edate">是否过期</asp:ListItem>
            </asp:DropDownList>
            <asp:TextBox ID="txtKeyword" runat="server" />
            <input id="Radio1" type="radio" name="match" runat="server" checked="true" />模糊
            <input id="Radio2" type="radio" name="match" runat="server" />精确<br />
            <input id="Checkbox1" type="checkbox" runat="server" />按创建时间：
            <input id="txtD1" type="text" runat="server" /> 至 <input id="txtD2" type="text" runat="server" />
            <asp:Button ID="btnSubmit" runat="server" Text="搜索" OnClick="btnSubmit_Click" />
        </asp:Panel>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" AllowPaging="true" OnPageIndexChanging="GridView1_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="id" HeaderText="序号" />
                <asp:BoundField DataField="theme" HeaderText="主题" />
                <asp:BoundField DataField="person" HeaderText="创建人" />
                <asp:BoundField DataField="cdate" HeaderText="创建日期" />
                <asp:BoundField DataField="edate" HeaderText="过期日期" />
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
