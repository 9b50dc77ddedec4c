<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_PageShow" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>页面管理</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle">页面管理 <a href="PageAdd.aspx">添加页面</a></td></tr>
<tr><td id="fshow" runat="server"></td></tr>
</table>
</form>
</body>
</html>
