<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_ThemeShow" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>主题管理</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle">主题管理</td></tr>
<tr><td class="finput">导入主题 <asp:FileUpload ID="FileUpload1" runat="server" /> <asp:Button ID="Button1" runat="server" Text="导 入" OnClick="Button1_Click" /></td></tr>
<tr><td id="fshow" runat="server"></td></tr>
</table>
</form>
</body>
</html>
