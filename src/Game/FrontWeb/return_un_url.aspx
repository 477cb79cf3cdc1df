<%@ Page Language="C#" AutoEventWireup="true" Inherits="Game.FrontWeb.return_un_url" %>
