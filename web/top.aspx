<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="top.aspx.cs" Inherits="Top" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文档管理系统</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        用户：<%= getUserName() %>（<%= getUserRole() %>）
        <a href="Document/OperationDocuments.aspx" target="homeLeft" onclick="window.parent['homeRight'].location='Document/doclist.aspx'">文档管理</a>
        <a href="myapp/appleft.aspx" target="homeLeft" onclick="window.parent['homeRight'].location='myapp/app.aspx'">我的申请</a>
        <a href="myWorks/lentFiles.aspx" target="homeRight">借阅文件</a>
        <a href="myWorks/notApproved.aspx" target="homeRight">未审批文件</a>
        <a href="mail/myMailleft.aspx" target="homeLeft" onclick="window.parent['homeRight'].location='mail/receiveMail.aspx'">收件箱</a>
        <a href="mail/sendMail.aspx" target="homeRight">写邮件</a>
        <a href="noticeLeft.aspx" target="homeLeft" onclick="window.parent['homeRight'].location='noticeHome.aspx'">公告</a>
        <span id="sysMgt" runat="server"><a href="sysLeft.aspx" target="homeLeft" onclick="window.parent['homeRight'].location='MyXiTong.aspx'">系统管理</a></span>
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>未读邮件：<asp:Label ID="Label1" runat="server" OnLoad="Timer1_Tick" /><asp:Timer ID="Timer1" runat="server" Interval="30000" OnTick="Timer1_Tick" /></ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel3" runat="server">
            <ContentTemplate>待办事项：<%= GetApp("") %><asp:Timer ID="Timer3" runat="server" Interval="60000" /></ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>我的申请：<%= GetMyApp() %><asp:Timer ID="Timer2" runat="server" Interval="60000" /></ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel4" runat="server">
            <ContentTemplate>公告：<%= GetNotice() %><asp:Timer ID="Timer4" runat="server" Interval="60000" /></ContentTemplate>
        </asp:UpdatePanel>
        <asp:Button ID="Button1" runat="server" Text="退出" OnClick="Button1_Click" />
        <% if (IsPostBack && Session["loginid"] == null) { %><script>window.parent.location = 'login.aspx';</script><% } %>
    </form>
</body>
</html>
