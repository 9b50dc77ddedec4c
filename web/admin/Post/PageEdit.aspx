<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_PageEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>编辑页面</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">编辑页面 <a href="PageShow.aspx">页面管理</a></td></tr>
<tr><td class="fname">标题</td><td class="finput"><asp:TextBox ID="Title" runat="server" MaxLength="80" Width="400px"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Title" ErrorMessage="请输入标题" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">别名</td><td class="finput"><asp:TextBox ID="VisitFile" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="VisitFile" ErrorMessage="请输入别名" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label2" runat="server"></asp:Label></td></tr>
<tr><td class="fname">评论</td><td class="finput"><asp:CheckBox ID="IsComment" runat="server" Text="允许评论" Checked="true" /></td></tr>
<tr><td class="fname">内容</td><td class="finput"><asp:TextBox ID="Content" runat="server" TextMode="MultiLine" Columns="80" Rows="15"></asp:TextBox></td></tr>
<tr><td class="fname">关键字</td><td class="finput"><asp:TextBox ID="Keywords" runat="server" MaxLength="100" Width="400px"></asp:TextBox></td></tr>
<tr><td class="fname">描述</td><td class="finput"><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Columns="80" Rows="3"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
