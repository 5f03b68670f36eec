<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="appleft.aspx.cs" Inherits="myApp_appleft" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>我的申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <ajaxToolkit:Accordion ID="Accordion1" runat="server">
            <Panes>
                <ajaxToolkit:AccordionPane ID="AccordionPane1" runat="server">
                    <Header>我的申请</Header>
                    <Content>
                        借阅申请：待批 <%= getApp("lendFile1") %>，同意 <%= getApp("lendFile2") %>，不同意 <%= getApp("lendFile3") %><br />
                        修改申请：待批 <%= getApp("updateFile1") %>，<a href="../Document/toUpdate.aspx" target="homeRight">同意 <%= getApp("updateFile2") %></a>，不同意 <%= getApp("updateFile3") %><br />
                        销毁申请：待批 <%= getApp("delFile1") %>，同意 <%= getApp("delFile2") %>，不同意 <%= getApp("delFile3") %><br />
                        审批未通过的新文件：<%= getApp("unEAnewFile") %>
                    </Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane2" runat="server">
                    <Header>借阅申请</Header>
                    <Content><asp:TreeView ID="TreeView1" runat="server" /></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane3" runat="server">
                    <Header>修改申请</Header>
                    <Content><asp:TreeView ID="TreeView2" runat="server" /></Content>
                </ajaxToolkit:AccordionPane>
                <ajaxToolkit:AccordionPane ID="AccordionPane4" runat="server">
                    <Header>销毁申请</Header>
                    <Content><asp:TreeView ID="TreeView3" runat="server" /></Content>
                </ajaxToolkit:AccordionPane>
            </Panes>
        </ajaxToolkit:Accordion>
    </form>
</body>
</html>
