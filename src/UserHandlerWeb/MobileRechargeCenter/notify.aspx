<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.MobileRechargeCenter.notify" %>
