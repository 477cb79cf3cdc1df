<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.MobileRechargeCenter.return_ali_url" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>支付结果</title>
</head>
<body>
    <h2 id="titleH2" runat="server">支付结果</h2>
    <p>订单号：<asp:Label ID="lblOrderID" runat="server" /></p>
    <p>游戏账号：<asp:Label ID="lblAccounts" runat="server" /></p>
    <p>用户ID：<asp:Label ID="lblUserID" runat="server" /></p>
    <p>充值金额：<asp:Label ID="lblOrderAmount" runat="server" /> 元</p>
    <div id="resultSuccess" runat="server">充值成功，游戏币已到账。</div>
    <div id="resultError" runat="server">充值未能完成，请联系客服。</div>
</body>
</html>
