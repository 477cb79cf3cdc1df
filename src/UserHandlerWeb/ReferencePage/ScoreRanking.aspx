<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ReferencePage.ScoreRanking" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>财富排行</title>
</head>
<body>
    <h2>财富排行</h2>
    <input type="hidden" id="UserIdHidden" runat="server" />
    <input type="hidden" id="TokenHidden" runat="server" />
    <table>
        <tr><th>名次</th><th>玩家</th><th>金钱</th><th>签名</th></tr>
        <asp:Repeater ID="reptDataPager" runat="server">
            <ItemTemplate>
                <tr class="rank" data-id="<%# Eval("TID") %>">
                    <td><%# Container.ItemIndex + 1 %></td>
                    <td><%# Eval("TName") %></td>
                    <td><%# UserHandlerWeb.App_Class.WebAppCommon.FormatMoney(Eval("TAmplitudeMoney").ToString()) %></td>
                    <td><%# Eval("TWords") %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <p>我的排名：<span id="spUserRanking" runat="server"></span></p>
    <p>昵称：<span id="spNickName" runat="server"></span></p>
    <p>金钱：<span id="spScore" runat="server"></span></p>
    <p>签名：<span id="spUnderWrite" runat="server"></span></p>
</body>
</html>
