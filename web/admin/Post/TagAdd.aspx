<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_TagAdd" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>添加标签</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">添加标签 <a href="TagShow.aspx">标签管理</a></td></tr>
<tr><td class="fname">标签</td><td class="finput"><asp:TextBox ID="TagText" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="TagText" ErrorMessage="请输入标签" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">点击数</td><td class="finput"><asp:TextBox ID="HitCount" runat="server" Text="0" MaxLength="9"></asp:TextBox>
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="HitCount" ErrorMessage="请输入整数" ValidationExpression="\d+" Display="Dynamic"></asp:RegularExpressionValidator></td></tr>
<tr><td class="fname">引用数</td><td class="finput"><asp:TextBox ID="CiteCount" runat="server" Text="0" MaxLength="9"></asp:TextBox>
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="CiteCount" ErrorMessage="请输入整数" ValidationExpression="\d+" Display="Dynamic"></asp:RegularExpressionValidator></td></tr>
<tr><td class="fname">关键字</td><td class="finput"><asp:TextBox ID="Keywords" runat="server" MaxLength="100" Width="400px"></asp:TextBox></td></tr>
<tr><td class="fname">描述</td><td class="finput"><asp:TextBox ID="Description" runat="server" TextMode="MultiLine" Columns="80" Rows="3"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
