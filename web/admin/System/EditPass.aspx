<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_EditPass" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta charset="utf-8" />
<title>修改密码</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">修改密码</td></tr>
<tr><td class="fname">旧密码</td><td class="finput"><asp:TextBox ID="oldUserPass" runat="server" TextMode="Password" MaxLength="20"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="oldUserPass" ErrorMessage="请输入旧密码" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="oldUserPass" ErrorMessage="密码为6-20个字符" ValidationExpression=".{6,20}" Display="Dynamic"></asp:RegularExpressionValidator>
<asp:Label ID="Label1" runat="server"></asp:Label></td></tr>
<tr><td class="fname">新密码</td><td class="finput"><asp:TextBox ID="UserPass1" runat="server" TextMode="Password" MaxLength="20"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="UserPass1" ErrorMessage="请输入新密码" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="UserPass1" ErrorMessage="密码为6-20个字符" ValidationExpression=".{6,20}" Display="Dynamic"></asp:RegularExpressionValidator></td></tr>
<tr><td class="fname">确认密码</td><td class="finput"><asp:TextBox ID="UserPass2" runat="server" TextMode="Password" MaxLength="20"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="UserPass2" ErrorMessage="请再次输入新密码" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="UserPass2" ControlToCompare="UserPass1" ErrorMessage="两次密码不一致" Display="Dynamic"></asp:CompareValidator></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
