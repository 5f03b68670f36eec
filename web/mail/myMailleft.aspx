<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="myMailleft.aspx.cs" Inherits="mail_myMailleft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的邮件</title>
</head>
<body>
    <form id="form1" runat="server">
        <ajaxToolkit:Accordion ID="Accordion1" runat="server">
            <Panes>
                <ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>收件箱</Header>
                    <Content><a href="receiveMail.aspx" target="homeRight">收件箱</a></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
                    <Header>写邮件</Header>
                    <Content><a href="sendMail.aspx" target="homeRight">写邮件</a></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane3" runat="server">
                    <Header>待办事项</Header>
                    <Content><a href="toDo.aspx" target="homeRight">待办事项</a></Content>
                </ajaxToolkit:AccordionPane>
            </Panes>
        </ajaxToolkit:Accordion>
    </form>
</body>
</html>
