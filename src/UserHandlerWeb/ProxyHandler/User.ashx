<%@ WebHandler Language="C#" Class="UserHandlerWeb.ProxyHandler.User" %>
