<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.MobileRechargeCenter.PayConfirm" %>
<form id="form1" runat="server"></form>
