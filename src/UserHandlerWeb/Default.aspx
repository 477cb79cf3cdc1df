<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.Default" %>
<!DOCTYPE html>
<html>
<head><title>UserHandlerWeb</title></head>
<body>
    <form id="form1" runat="server">
        <span id="versionSpan" runat="server"></span>
    </form>
</body>
</html>
