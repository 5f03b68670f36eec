<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="doclist.aspx.cs" Inherits="docList" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件列表</title>
    <script type="text/javascript">
        function df(id) { window.open('../myapp/downfile.aspx?tblName=vtfile&id=' + id, '', 'width=675,height=130,top=260,left=300'); }
        // The pages for a file's details, moving files and adding files or categories are not in this site.
        function openw(url, w, h) { }
        function zy(id) { }
        function addfile(id) { }
        function lotsadd(id) { }
        function addtree(id) { }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            <asp:Label ID="Label7" runat="server" />
            <asp:ImageButton ID="img_filemove" runat="server" AlternateText="移动文件" />
            <asp:ImageButton ID="img_addfile" runat="server" AlternateText="添加文件" />
            <asp:ImageButton ID="img_lotsadd" runat="server" AlternateText="批量添加" />
            <asp:ImageButton ID="img_addtree" runat="server" AlternateText="添加类别" />
            <asp:ImageButton ID="imgBtn_toexcel" runat="server" AlternateText="导出Excel" OnClick="imgBtn_toexcel_Click" />
            <asp:ImageButton ID="ImageButton1" runat="server" AlternateText="查询" ImageUrl="../Images/arrow_d.gif" ToolTip="展开查询面板" OnClick="ImageButton1_Click" />
            <input id="output_name" type="hidden" runat="server" />
            <input id="output_sql" type="hidden" runat="server" />
        </div>
        <asp:Panel ID="Panel1" runat="server">
            <asp:DropDownList ID="dpdKeywords" runat="server">
                <asp:ListItem Value="fileno">文件编号</asp:ListItem>
                <asp:ListItem Value="fname">文件名称</asp:ListItem>
                <asp:ListItem Value="version">版本号</asp:ListItem>
                <asp:ListItem Value="ftype">文件类型</asp:ListItem>
                <asp:ListItem Value="keywords">关键字</asp:ListItem>
                <asp:ListItem Value="sector">部门</asp:ListItem>
                <asp:ListItem Value="filestate">文件状态</asp:ListItem>
                <asp:ListItem Value="saveway">保存方式</asp:ListItem>
                <asp:ListItem Value="people">编制人</asp:ListItem>
                <asp:ListItem Value="loginid">上传人</asp:ListItem>
                <asp:ListItem Value="checker">审核人</asp:ListItem>
                <asp:ListItem Value="approver">批准人</asp:ListItem>
                <asp:ListItem Value="sender">发放人</asp:ListItem>
                <asp:ListItem Value="lendapprover">借阅审批人</asp:ListItem>
                <asp:ListItem Value="updateapprover">修改审批人</asp:ListItem>
                <asp:ListItem Value="delapprover">销毁审批人</asp:ListItem>
            </asp:DropDownList>
            <asp:TextBox ID="txtKeyword" runat="server" />
            <input id="Radio1" type="radio" name="searchWay" runat="server" checked="true" />模糊
            <input id="Radio2" type="radio" name="searchWay" runat="server" />精确
            <input id="Checkbox1" type="checkbox" runat="server" />日期从
            <input id="txtD1" type="text" runat="server" />到
            <input id="txtD2" type="text" runat="server" />
            <asp:Button ID="btnSubmit" runat="server" Text="查询" OnClick="btnSubmit_Click" />
        </asp:Panel>
        <asp:Label ID="lbl_state" runat="server" ForeColor="Red" />
        <asp:DataList ID="DataList1" runat="server" OnItemDataBound="DataList1_ItemDataBound" OnDeleteCommand="DataList1_DeleteCommand">
            <HeaderTemplate>序号 | 文件名称 | 文件编号 | 版本号 | 编制人 | 创建日期 | 类型</HeaderTemplate>
            <ItemTemplate>
                <asp:Label ID="lbl_id" runat="server" Text='<%# Eval("id") %>' /> |
                <a href="javascript:void(0)" onclick="<%# getUrl(Eval("id")) %>"><%# Eval("fname") %></a> |
                <%# Eval("fileno") %> | <%# Eval("version") %> | <%# getUname(Eval("people")) %> |
                <%# Eval("cdate", "{0:yyyy-MM-dd}") %> | <%# GetFType(Eval("fileno")) %>
                <asp:ImageButton ID="ImageButton5" runat="server" AlternateText="删除" CommandName="delete" Visible="false" />
                <asp:ImageButton ID="img_download" runat="server" AlternateText="下载" Visible="false" />
            </ItemTemplate>
        </asp:DataList>
        <div>
            共<asp:Label ID="Label9" runat="server" />份文件
            <asp:Label ID="Label1" runat="server" Text="第" /><asp:Label ID="lblCurrent" runat="server" Text="1" /><asp:Label ID="Label3" runat="server" Text="页" />
            <asp:Label ID="Label4" runat="server" Text="共" /><asp:Label ID="lblTotal" runat="server" /><asp:Label ID="Label6" runat="server" Text="页" />
            <asp:LinkButton ID="linkbPrev" runat="server" Text="上一页" OnClick="linkbPrev_Click" />
            <asp:LinkButton ID="linkbNext" runat="server" Text="下一页" OnClick="linkbNext_Click" />
            <asp:Label ID="lbl_to" runat="server" Text="转到" />
            <asp:DropDownList ID="dpd_Page" runat="server" AutoPostBack="true" OnSelectedIndexChanged="dpd_Page_SelectedIndexChanged" />
            <asp:Label ID="lbl_tail" runat="server" Text="页" />
        </div>
    </form>
</body>
</html>
