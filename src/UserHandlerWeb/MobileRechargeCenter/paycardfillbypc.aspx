<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.MobileRechargeCenter.PayCardFillByPC" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>点卡充值</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="wartingTable" runat="server">
            <tr><td><asp:Literal ID="lit99Bill" runat="server" /></td></tr>
        </table>
    </form>
</body>
</html>
