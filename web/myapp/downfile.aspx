<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="downfile.aspx.cs" Inherits="sp_downfile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件下载</title>
    <script type="text/javascript">
        // hands the page's values to the download control (xzwj.UserControl1)
        window.onload = function () {
            var v = function (id) { return document.getElementById(id).value; };
            document.getElementById('xzwj').Cstc(v('Hidden1'), v('Hidden2'), v('Hidden3'), v('Hidden4'), v('Hidden5'), v('Hidden6'), v('Hidden7'), '');
        };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <input id="Hidden1" type="hidden" runat="server" />
        <input id="Hidden2" type="hidden" runat="server" />
        <input id="Hidden3" type="hidden" runat="server" />
        <input id="Hidden4" type="hidden" runat="server" />
        <input id="Hidden5" type="hidden" runat="server" />
        <input id="Hidden6" type="hidden" runat="server" />
        <input id="Hidden7" type="hidden" runat="server" />
        <object id="xzwj" classid="clsid:7FDC248B-EA43-4f28-9194-3CB5A2D737B4" width="660" height="110"></object>
    </form>
</body>
</html>
