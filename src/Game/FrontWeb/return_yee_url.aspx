<%@ Page Language="C#" AutoEventWireup="true" Inherits="Game.FrontWeb.return_yee_url" %>
<!DOCTYPE html>
<html>
<head><title>支付结果</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
