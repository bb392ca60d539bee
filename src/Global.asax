<%@ Application Inherits="TorvoRo.Global" Language="C#" %>
