<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Default" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>管理登录</title>
<link href="skin/admin.css" rel="stylesheet" type="text/css" />
</head>
<body>
<form id="form1" runat="server">
<div class="login">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">管理登录</td></tr>
<tr><td class="fname">邮箱</td><td class="finput"><asp:TextBox ID="UserName" runat="server" MaxLength="50"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="UserName" ErrorMessage="请输入邮箱" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="UserName" ErrorMessage="邮箱格式不正确" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" Display="Dynamic"></asp:RegularExpressionValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">密码</td><td class="finput"><asp:TextBox ID="UserPass" runat="server" TextMode="Password" MaxLength="20"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="UserPass" ErrorMessage="请输入密码" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="UserPass" ErrorMessage="密码为6-20个字符" ValidationExpression=".{6,20}" Display="Dynamic"></asp:RegularExpressionValidator>
<asp:Label ID="Label2" runat="server"></asp:Label></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:CheckBox ID="CheckBox1" runat="server" Text="记住我" /></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="登 录" OnClick="Button1_Click" /></td></tr>
</table>
<div id="sn_prompt" runat="server" class="snprompt"></div>
</div>
</form>
</body>
</html>
