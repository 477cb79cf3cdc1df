<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ValidateImage" %>
