<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Home.aspx.cs" Inherits="home" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>文档管理系统</title>
</head>
<body>
    欢迎使用文档管理系统！
</body>
</html>
