<%@ Page Language="C#" AutoEventWireup="true" Inherits="UserHandlerWeb.ReferencePage.Share" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>邀请好友一起玩</title>
</head>
<body>
    <h1>邀请好友一起玩</h1>
    <p>注册即可开始游戏，好友用你的账号作邀请码注册，一起赢取更多游戏币。</p>
</body>
</html>
