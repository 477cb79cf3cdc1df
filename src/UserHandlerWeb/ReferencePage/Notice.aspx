<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ReferencePage.Notice" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>系统公告</title>
</head>
<body>
    <form id="form1" runat="server">
        <ul>
            <asp:Repeater ID="reptNews" runat="server">
                <ItemTemplate>
                    <li><b><%# Eval("title") %></b> <span><%# Eval("IssueDate") %></span><p><%# Eval("description") %></p></li>
                </ItemTemplate>
            </asp:Repeater>
        </ul>
    </form>
</body>
</html>
