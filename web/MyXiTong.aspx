<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="MyXiTong.aspx.cs" Inherits="MyXiTong" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>系统管理</title>
</head>
<body>
    系统管理：请在左侧选择管理项目。
</body>
</html>
