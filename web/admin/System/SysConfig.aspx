<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_SysConfig" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>博客设置</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">博客设置</td></tr>
<tr><td class="fname">博客名称</td><td class="finput"><asp:TextBox ID="SiteTitle" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">副标题</td><td class="finput"><asp:TextBox ID="SubTitle" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">博客地址</td><td class="finput"><asp:TextBox ID="SiteUrl" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">关键词</td><td class="finput"><asp:TextBox ID="SiteKey" runat="server" Width="360px"></asp:TextBox></td></tr>
<tr><td class="fname">描述</td><td class="finput"><asp:TextBox ID="SiteDes" runat="server" TextMode="MultiLine" Columns="60" Rows="4"></asp:TextBox></td></tr>
<tr><td class="fname">文章目录</td><td class="finput"><asp:TextBox ID="DirPost" runat="server"></asp:TextBox></td></tr>
<tr><td class="fname">页面目录</td><td class="finput"><asp:TextBox ID="DirPage" runat="server"></asp:TextBox></td></tr>
<tr><td class="fname">分类目录</td><td class="finput"><asp:TextBox ID="DirCat" runat="server"></asp:TextBox></td></tr>
<tr><td class="fname">归档目录</td><td class="finput"><asp:TextBox ID="DirArc" runat="server"></asp:TextBox></td></tr>
<tr><td class="fname">文章地址</td><td class="finput"><asp:TextBox ID="ModelPost" runat="server" Width="360px"></asp:TextBox> {id} {file} {yyyy} {mm} {dd}</td></tr>
<tr><td class="fname">页面地址</td><td class="finput"><asp:TextBox ID="ModelPage" runat="server" Width="360px"></asp:TextBox> {id} {file}</td></tr>
<tr><td class="fname">分类地址</td><td class="finput"><asp:TextBox ID="ModelCat" runat="server" Width="360px"></asp:TextBox> {id} {dir}</td></tr>
<tr><td class="fname">归档地址</td><td class="finput"><asp:TextBox ID="ModelArc" runat="server" Width="360px"></asp:TextBox> {yyyy} {mm}</td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
