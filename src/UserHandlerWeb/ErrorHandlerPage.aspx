<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ErrorHandlerPage" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title>出错了</title></head>
<body>
    <p>抱歉，页面出错了，请稍后再试。</p>
</body>
</html>
