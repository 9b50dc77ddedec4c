<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_pSearch" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>搜索日志</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle">搜索日志 <a href="PostShow.aspx">日志管理</a> <input type="text" id="skey" /> <input type="button" value="搜索" onclick="iurl('pSearch.aspx?skey='+encodeURIComponent(document.getElementById('skey').value))" /></td></tr>
<tr><td id="fshow" runat="server"></td></tr>
</table>
</form>
</body>
</html>
