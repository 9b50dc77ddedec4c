<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_CategoryAdd" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>添加分类</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">添加分类 <a href="CategoryShow.aspx">分类管理</a></td></tr>
<tr><td class="fname">名称</td><td class="finput"><asp:TextBox ID="CategoryName" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="CategoryName" ErrorMessage="请输入名称" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">别名</td><td class="finput"><asp:TextBox ID="CategoryDir" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="CategoryDir" ErrorMessage="请输入别名" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label2" runat="server"></asp:Label></td></tr>
<tr><td class="fname">简介</td><td class="finput"><asp:TextBox ID="CategoryIntro" runat="server" TextMode="MultiLine" Columns="80" Rows="3"></asp:TextBox></td></tr>
<tr><td class="fname">关键字</td><td class="finput"><asp:TextBox ID="Keywords" runat="server" MaxLength="100" Width="400px"></asp:TextBox></td></tr>
<tr><td class="fname">描述</td><td class="finput"><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Columns="80" Rows="3"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
