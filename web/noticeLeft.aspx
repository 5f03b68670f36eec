<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="noticeLeft.aspx.cs" Inherits="noticeLeft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>公告</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <ajaxToolkit:Accordion ID="Accordion1" runat="server">
            <Panes>
                <ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>公告</Header>
                    <Content>
                        <a href="noticeHome.aspx" target="homeRight">公告首页</a><br />
                        <a href="SystemManagement/NoticeManagement.aspx" target="homeRight">系统公告</a>
                    </Content>
                </ajaxToolkit:AccordionPane>
            </Panes>
        </ajaxToolkit:Accordion>
    </form>
</body>
</html>
