<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.MobileRechargeCenter.PayCardFill" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>点卡充值</title>
</head>
<body>
    <form id="form1" runat="server">
        <input type="hidden" id="tokenHidden" runat="server" />
        <table id="dataTable" runat="server">
            <tr><td>面值：</td><td><span id="txtCardPrice" runat="server"></span></td></tr>
            <tr><td>游戏账号：</td><td><input type="text" id="txtAccounts" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnPay" runat="server" Text="充值" OnClick="btnPay_Click" /></td></tr>
        </table>
        <table id="wartingTable" runat="server">
            <tr><td><asp:Literal ID="lit99Bill" runat="server" /></td></tr>
        </table>
    </form>
</body>
</html>
