<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ReferencePage.WinRanking" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>游戏排行榜</title>
</head>
<body>
    <h2>游戏排行榜</h2>
    <input type="hidden" id="UserIdHidden" runat="server" />
    <input type="hidden" id="TokenHidden" runat="server" />
    <table>
        <tr><th>名次</th><th>玩家</th><th>赢分</th><th>签名</th></tr>
        <asp:Repeater ID="reptDataPager" runat="server">
            <ItemTemplate>
                <tr class="rank" data-id="<%# Eval("UserId") %>">
                    <td><%# Container.ItemIndex + 1 %></td>
                    <td><%# Eval("NickName") %></td>
                    <td><%# UserHandlerWeb.App_Class.WebAppCommon.FormatMoney(Eval("WinScore").ToString()) %></td>
                    <td><%# Eval("UnderWrite") %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <p><span id="spUserRanking" runat="server"></span></p>
    <p>昵称：<span id="spNickName" runat="server"></span></p>
    <p>赢分：<span id="spScore" runat="server"></span></p>
    <p>签名：<span id="spUnderWrite" runat="server"></span></p>
</body>
</html>
