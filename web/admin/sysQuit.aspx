<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.admin_sysQuit" %>
