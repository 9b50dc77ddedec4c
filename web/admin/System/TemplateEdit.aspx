<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_System_TemplateEdit" %>
<!DOCTYPE html>
<html>
<head>
<meta charset="utf-8" />
<title>模板编辑</title>
<link href="../skin/admin.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../skin/admin.js"></script>
<link href="../tcode/codemirror.css" rel="stylesheet" type="text/css" />
<script type="text/javascript" src="../tcode/codemirror.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table class="ftable" cellspacing="0" cellpadding="0">
<tr><td id="ftitle" runat="server" class="ftitle"></td></tr>
<tr><td id="fPath" runat="server" class="finput"></td></tr>
<tr><td class="finput"><asp:TextBox ID="TemplateContent" runat="server" TextMode="MultiLine" Columns="120" Rows="30"></asp:TextBox>
<div id="scode" runat="server"></div></td></tr>
<tr><td class="finput"><asp:Button ID="Button1" runat="server" Text="保 存" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
