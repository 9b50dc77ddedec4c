<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_ThemeInfo" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>主题信息</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">主题信息 <a href="ThemeShow.aspx">主题管理</a></td></tr>
<tr><td class="fname">编号</td><td class="finput"><asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">名称</td><td class="finput"><asp:TextBox ID="xname" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">作者</td><td class="finput"><asp:TextBox ID="xauthor" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">网站</td><td class="finput"><asp:TextBox ID="xwebsite" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">发布日期</td><td class="finput"><asp:TextBox ID="xpubdate" runat="server"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
