<%@ Application Language="C#" Inherits="Dranero.SourceSharp.Service.Global" %>
