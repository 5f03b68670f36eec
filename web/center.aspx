<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="center.aspx.cs" Inherits="Center" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>文档管理系统</title>
</head>
<body>
</body>
</html>
