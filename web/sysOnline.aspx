<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="sysOnline.aspx.cs" Inherits="sysOnline" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>重新登录</title>
</head>
<body>
    您已重新登录，请继续操作。
</body>
</html>
