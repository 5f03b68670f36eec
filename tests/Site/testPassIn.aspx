<%@ Page Language="C#" AutoEventWireup="true" Inherits="log" %>
<%-- Test-only page, copied into the test's own copy of the site: the log-in page with a button that goes
     straight to its password check (passIn), behind the licence and dongle check. --%>
<script runat="server">
    protected void pass_Click(object sender, EventArgs e) { passIn(); }
</script>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文档管理系统 - 登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <ajaxToolkit:NoBot ID="NoBot1" runat="server" />
        <div>
            用户名：<input id="Text1" type="text" runat="server" /><br />
            密　码：<input id="Text2" type="password" runat="server" /><br />
            <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="登录" OnClick="ImageButton1_Click" />
            <asp:Button ID="pass" runat="server" Text="pass" OnClick="pass_Click" />
            <asp:Button ID="Button1" runat="server" Text="忘记密码" OnClick="Button1_Click" />
            <asp:Label ID="Label1" runat="server" ForeColor="Red" />
        </div>
        <asp:UpdateProgress ID="UpdateProgress1" runat="server">
            <ProgressTemplate>正在处理，请稍候……</ProgressTemplate>
        </asp:UpdateProgress>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <div id="getpwd" runat="server">
                    <asp:ImageButton ID="ImageButton2" runat="server" AlternateText="关闭" OnClick="ImageButton2_Click" /><br />
                    用户名：<input id="userloginid" type="text" runat="server" />
                    <input id="next" type="button" value="下一步" runat="server" onserverclick="next_ServerClick" /><br />
                    问题：<asp:Label ID="lbl_ask" runat="server" /><br />
                    答案：<asp:TextBox ID="txtAnswer" runat="server" /><br />
                    邮箱：<asp:TextBox ID="txt_email" runat="server" /><br />
                    <asp:Button ID="btnSummit" runat="server" Text="提交" OnClick="btnSummit_Click" />
                    <asp:Label ID="lbl_pwd_state" runat="server" />
                </div>
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
