<%@ Page Language="C#" AutoEventWireup="false" Inherits="Dranero.SourceSharp.Service.DefaultPage" %>
<html>
<head><title>SourceSharp Service</title></head>
<body>
	<h1>SourceSharp Service</h1>
	<p>Version: <%= GetVersion() %></p>
	<p>Service address: <%= GetServiceAddress() %></p>
	<p>Web site: <%= GetSiteAddress() %></p>
	<p>Licence: <%= GetVersionDescription() %></p>
</body>
</html>
