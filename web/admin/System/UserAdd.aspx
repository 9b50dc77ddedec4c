<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_UserAdd" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>添加用户</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">添加用户</td></tr>
<tr><td class="fname">邮箱</td><td class="finput"><asp:TextBox ID="UserName" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="UserName" ErrorMessage="请输入邮箱" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="UserName" ErrorMessage="邮箱格式不正确" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" Display="Dynamic"></asp:RegularExpressionValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">昵称</td><td class="finput"><asp:TextBox ID="NickName" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="NickName" ErrorMessage="请输入昵称" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:Label ID="Label2" runat="server"></asp:Label></td></tr>
<tr><td class="fname">密码</td><td class="finput"><asp:TextBox ID="UserPass1" runat="server" TextMode="Password" MaxLength="20"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="UserPass1" ErrorMessage="请输入密码" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="UserPass1" ErrorMessage="密码为6-20个字符" ValidationExpression=".{6,20}" Display="Dynamic"></asp:RegularExpressionValidator></td></tr>
<tr><td class="fname">确认密码</td><td class="finput"><asp:TextBox ID="UserPass2" runat="server" TextMode="Password" MaxLength="20"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="UserPass2" ErrorMessage="请再次输入密码" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="UserPass2" ControlToCompare="UserPass1" ErrorMessage="两次密码不一致" Display="Dynamic"></asp:CompareValidator></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
