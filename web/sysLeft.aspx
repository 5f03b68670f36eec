<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="sysLeft.aspx.cs" Inherits="sysLeft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>系统管理</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <ajaxToolkit:Accordion ID="Accordion1" runat="server">
            <Panes>
                <ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>系统管理</Header>
                    <Content><a href="MyXiTong.aspx" target="homeRight">系统管理首页</a></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane5" runat="server">
                    <Header>公告管理</Header>
                    <Content><a href="SystemManagement/NoticeManagement.aspx" target="homeRight">公告管理</a></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane3" runat="server">
                    <Header>文件类别</Header>
                    <Content><asp:TreeView ID="treevFile" runat="server" /></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
                    <Header>数据备份</Header>
                    <Content><a href="SystemManagement/data_backup.aspx" target="homeRight">数据备份</a></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane4" runat="server">
                    <Header>系统公告</Header>
                    <Content><a href="noticeHome.aspx" target="homeRight">查看公告</a></Content>
                </ajaxToolkit:AccordionPane>
            </Panes>
        </ajaxToolkit:Accordion>
    </form>
</body>
</html>
