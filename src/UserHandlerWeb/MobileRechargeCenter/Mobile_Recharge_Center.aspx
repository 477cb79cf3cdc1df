<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.MobileRechargeCenter._Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>充值中心</title>
</head>
<body>
    <h2>充值中心</h2>
    <p>玩家：<span id="userName"><%= HttpUtility.HtmlEncode(UserName) %></span></p>
    <p id="tabs" data-tabs="<%= Tabs %>">启用的标签：<%= Tabs %></p>
    <form action="PayConfirm.aspx" method="post">
        <input type="hidden" name="__uid" value="<%= HttpUtility.HtmlAttributeEncode(UserName) %>" />
        <p>
            <label><input type="radio" id="upop" name="__board" value="ICBC_PHONE" runat="server" />银联支付</label>
            <label><input type="radio" id="alipay" name="__board" value="ALIPAY" runat="server" />支付宝</label>
            <label><input type="radio" id="shengpay" name="__board" value="WEIXIN" runat="server" />微信扫码</label>
            <label><input type="radio" id="YBPay" name="__board" value="YEE" runat="server" />易宝支付</label>
        </p>
        <p>金额：<input type="text" name="__txtAmounts" /> 元（最低 <span id="minAmountSpan" runat="server"></span> 元）</p>
        <p>
            最低充值 <span id="minAmountSpan1" runat="server"></span> 元，每元可得 <span id="minAmountSpan2" runat="server"></span> 游戏币，
            最低充值可得 <span id="minAmountSpan3" runat="server"></span> 游戏币
        </p>
        <input type="submit" value="确认充值" />
    </form>
    <script type="text/javascript">var revenueRateTransfer = <%= RevenueRateTransfer %>;</script>
</body>
</html>
