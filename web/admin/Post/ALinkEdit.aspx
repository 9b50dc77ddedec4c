<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_ALinkEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>编辑外链</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">编辑外链 <a href="ALinkShow.aspx">外链管理</a></td></tr>
<tr><td class="fname">名称</td><td class="finput"><asp:TextBox ID="LinkName" runat="server" MaxLength="80" Width="400px"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="LinkName" ErrorMessage="请输入名称" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">描述</td><td class="finput"><asp:TextBox ID="LinkDes" runat="server" MaxLength="200" Width="400px"></asp:TextBox></td></tr>
<tr><td class="fname">地址</td><td class="finput"><asp:TextBox ID="LinkUrl" runat="server" MaxLength="120" Width="400px"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
