<%@ WebService Language="C#" Class="TorvoRo.TorvoRo" %>
