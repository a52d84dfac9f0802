<%@ WebService Language="C#" Class="Dranero.SourceSharp.Service.Service" %>
