<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ReferencePage.LuckDraw" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>幸运大转盘</title>
</head>
<body>
    <h2>幸运大转盘</h2>
    <form runat="server">
        <input type="hidden" id="UserIdHidden" runat="server" />
        <input type="hidden" id="TokenHidden" runat="server" />
        <input type="hidden" id="hiddenSingleLuckDrawScore" runat="server" />
        <p>分数：<input type="text" id="txtScore" readonly="readonly" runat="server" /></p>
        <p>元宝：<input type="text" id="txtGold" readonly="readonly" runat="server" /></p>
        <p>每次抽奖消耗 <span id="consumeSpan" runat="server"></span> 分</p>
    </form>
    <p><a id="userWebLinks" href="<%= UserWebLinks %>">用户中心</a></p>
</body>
</html>
