<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_key" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<meta charset="utf-8" />
<title>网站序列号</title>
<link href="skin/admin.css" rel="stylesheet" type="text/css" />
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td class="ftitle" colspan="2">网站序列号</td></tr>
<tr><td class="fname">序列号</td><td class="finput"><asp:TextBox ID="SN" runat="server" Width="480px" MaxLength="100"></asp:TextBox>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="SN" ErrorMessage="请输入序列号" Display="Dynamic"></asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="SN" ErrorMessage="序列号格式不正确" ValidationExpression="[\w\-]{71}" Display="Dynamic"></asp:RegularExpressionValidator></td></tr>
<tr><td class="fname"></td><td class="finput"><asp:Button ID="Button1" runat="server" Text="提 交" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
