<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_Post_generate" %>
<form id="form1" runat="server"></form>
