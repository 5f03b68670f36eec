<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="addFileAtt.aspx.cs" Inherits="Document_addFileAtt" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加文件附件</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            文件编号：<asp:Label ID="Label1" runat="server" /><br />
            文件名称：<asp:Label ID="Label2" runat="server" /><br />
            保存方式：<input id="Radio1" type="radio" name="saveWay" runat="server" />数据库
            <input id="Radio2" type="radio" name="saveWay" runat="server" />FTP
            <asp:Label ID="lblftppath" runat="server" Visible="false" /><br />
            附件：<input id="File1" type="file" runat="server" /><br />
            <asp:Button ID="Button1" runat="server" Text="添加附件" OnClick="BtnAtt_Click" />
            <asp:Button ID="Button2" runat="server" Text="关闭" OnClick="Button2_Click" />
            <asp:Button ID="Button3" runat="server" Text="隐藏结果" OnClick="Button3_Click" /><br />
            <asp:Label ID="Label3" runat="server" Visible="false" />
        </div>
    </form>
</body>
</html>
