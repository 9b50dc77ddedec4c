<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_LabelEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>编辑饰件</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">编辑饰件 <a href="LabelShow.aspx">饰件管理</a></td></tr>
<tr><td class="fname">标题</td><td class="finput"><asp:TextBox ID="LabelTitle" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="LabelTitle" ErrorMessage="请输入标题" Display="Dynamic"></asp:RequiredFieldValidator></td></tr>
<tr><td class="fname">名称</td><td class="finput"><asp:TextBox ID="LabelName" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="LabelName" ErrorMessage="请输入名称" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">内容</td><td class="finput"><asp:TextBox ID="LabelContent" runat="server" TextMode="MultiLine" Columns="80" Rows="12"></asp:TextBox></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
