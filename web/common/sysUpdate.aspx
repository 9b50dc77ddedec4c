<%@ Page Language="C#" AutoEventWireup="true" Inherits="Ralnelia.Blog.common_sysUpdate" %>
