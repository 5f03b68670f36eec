<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="noticeHome.aspx.cs" Inherits="noticeHome" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>公告</title>
</head>
<body>
    公告：请在左侧选择查看系统公告。
</body>
</html>
