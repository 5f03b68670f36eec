<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CreateFile.aspx.cs" Inherits="Document_CreateFile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>重新提交文件</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            文件编号：<asp:Label ID="lbl_fileno" runat="server" />
            <asp:Label ID="lblState" runat="server" ForeColor="Red" />
        </div>
        <asp:Menu ID="Menu1" runat="server" Orientation="Horizontal" OnMenuItemClick="Menu1_MenuItemClick">
            <Items>
                <asp:MenuItem Text="文件属性" Value="0" />
                <asp:MenuItem Text="自定义属性" Value="1" />
                <asp:MenuItem Text="访问权限" Value="2" />
            </Items>
        </asp:Menu>
        <asp:MultiView ID="MultiView1" runat="server" ActiveViewIndex="0">
            <asp:View ID="View1" runat="server">
                文件编号：<input id="mytext" type="text" runat="server" readonly="readonly" /><br />
                文件名称：<input id="Text1" type="text" runat="server" readonly="readonly" /><br />
                保存方式：<input id="Radio1" type="radio" name="saveWay" runat="server" disabled="disabled" />数据库
                <input id="Radio2" type="radio" name="saveWay" runat="server" disabled="disabled" />FTP
                <input id="Radio3" type="radio" name="saveWay" runat="server" disabled="disabled" />文件夹<br />
                文件类别：<asp:TextBox ID="txtTreeName" runat="server" ReadOnly="true" /><br />
                版本号：<asp:TextBox ID="TextBox12" runat="server" /><br />
                关键词：<asp:TextBox ID="txtkeyword" runat="server" /><br />
                编制部门：<asp:DropDownList ID="DropDownList1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList1_SelectedIndexChanged" />
                编制人：<asp:DropDownList ID="dpdpeople" runat="server" /><br />
                文件状态：<asp:DropDownList ID="dpdfilestate" runat="server">
                    <asp:ListItem>待审核文件</asp:ListItem>
                    <asp:ListItem>待批准文件</asp:ListItem>
                    <asp:ListItem>待发送文件</asp:ListItem>
                    <asp:ListItem>已归档文件</asp:ListItem>
                </asp:DropDownList><br />
                审核人：<asp:TextBox ID="txt_checker_name" runat="server" ReadOnly="true" /><asp:TextBox ID="txt_checker" runat="server" />
                <asp:Button ID="btn_checker" runat="server" Text="选择审核人" OnClick="btn_checker_Click" /><br />
                批准人：<asp:TextBox ID="txt_approver_name" runat="server" ReadOnly="true" /><asp:TextBox ID="txt_approver" runat="server" />
                <asp:Button ID="btn_approver" runat="server" Text="选择批准人" OnClick="btn_approver_Click" /><br />
                <div id="menu3" runat="server" visible="false">
                    选择<asp:Label ID="lbl_checker" runat="server" />：
                    <asp:RadioButton ID="radiob1" runat="server" GroupName="order" Text="顺序" AutoPostBack="true" OnCheckedChanged="radiob1_CheckedChanged" />
                    <asp:RadioButton ID="radiob2" runat="server" GroupName="order" Text="并行" AutoPostBack="true" OnCheckedChanged="radiob2_CheckedChanged" />
                    <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="关闭" OnClick="ImageButton1_Click" />
                    <asp:DataList ID="DataList2" runat="server">
                        <ItemTemplate><asp:CheckBox ID="chk_selectUser" runat="server" AutoPostBack="true" OnCheckedChanged="chk_selectUser_CheckedChanged" ToolTip='<%# Eval("loginid") %>' Text='<%# Eval("uname") %>' /> <%# Eval("dept") %></ItemTemplate>
                    </asp:DataList>
                    <asp:TextBox ID="txb_checker" runat="server" ReadOnly="true" /><asp:TextBox ID="txb_selectedUsers" runat="server" ReadOnly="true" />
                    <asp:Button ID="btn_set" runat="server" Text="确定" OnClick="btn_set_Click" />
                    <asp:Button ID="btn_reset" runat="server" Text="重选" OnClick="btn_reset_Click" />
                </div>
                发放人：<asp:DropDownList ID="dpdsend" runat="server" /><br />
                修改审批人：<asp:DropDownList ID="dpdupdate" runat="server" /><br />
                借阅审批人：<asp:DropDownList ID="dpdlend" runat="server" /><br />
                销毁审批人：<asp:DropDownList ID="dpdDel" runat="server" /><br />
                文件接收者：<asp:DropDownList ID="DropDownList2" runat="server" />
            </asp:View>
            <asp:View ID="View2" runat="server">
                <asp:Label ID="lbl11_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar11" runat="server" /><asp:DropDownList ID="dpd_11" runat="server" /><br />
                <asp:Label ID="lbl22_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar22" runat="server" /><asp:DropDownList ID="dpd_22" runat="server" /><br />
                <asp:Label ID="lbl33_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar33" runat="server" /><asp:DropDownList ID="dpd_33" runat="server" /><br />
                <asp:Label ID="lbl44_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar44" runat="server" /><asp:DropDownList ID="dpd_44" runat="server" /><br />
                <asp:Label ID="lbl55_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar55" runat="server" /><asp:DropDownList ID="dpd_55" runat="server" /><br />
                <asp:Label ID="lbl66_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar66" runat="server" /><asp:DropDownList ID="dpd_66" runat="server" /><br />
                <asp:Label ID="lbl77_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar77" runat="server" /><asp:DropDownList ID="dpd_77" runat="server" /><br />
                <asp:Label ID="lbl88_showname" runat="server" Visible="false" /><asp:TextBox ID="txt_nvarchar88" runat="server" /><asp:DropDownList ID="dpd_88" runat="server" /><br />
                <span id="date_11" runat="server"><asp:Label ID="lbldate1_showname" runat="server" Visible="false" /><input id="txtD1" type="text" runat="server" /></span><br />
                <span id="date_22" runat="server"><asp:Label ID="lbldate2_showname" runat="server" Visible="false" /><input id="txtD2" type="text" runat="server" /></span>
            </asp:View>
            <asp:View ID="View3" runat="server">
                禁止访问的用户：<asp:TextBox ID="txt_userlist" runat="server" ReadOnly="true" />
                <asp:DataList ID="DataList1" runat="server">
                    <ItemTemplate><asp:CheckBox ID="CheckBox1" runat="server" AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" ToolTip='<%# Eval("loginid") %>' Text='<%# Eval("uname") %>' /> <%# Eval("dept") %></ItemTemplate>
                </asp:DataList>
            </asp:View>
        </asp:MultiView>
        <asp:SqlDataSource ID="SqlDataSource1" runat="server" />
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" />
        <div>
            文件：<input id="File1" type="file" runat="server" />
            <asp:CheckBox ID="chk_nofile" runat="server" Text="不重新上传文件" />
            <asp:CheckBox ID="chk_email" runat="server" Text="发送邮件通知" /><br />
            <asp:Button ID="Button3" runat="server" Text="重新提交" OnClick="Button3_Click1" />
            <asp:Button ID="Button4" runat="server" Text="关闭" OnClick="Button4_Click" />
        </div>
    </form>
</body>
</html>
