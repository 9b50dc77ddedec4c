<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_CommentEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>编辑评论</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td id="ftitle" class="ftitle" colspan="2" runat="server">编辑评论</td></tr>
<tr><td class="fname">昵称</td><td class="finput"><asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">内容</td><td class="finput"><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Columns="80" Rows="8"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
