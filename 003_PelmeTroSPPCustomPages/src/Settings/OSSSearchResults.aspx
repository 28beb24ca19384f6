<%@ Page Language="C#" AutoEventWireup="true" Inherits="PelmeTro.SPP.CustomPages.Settings.OSSSearchResults" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Search results</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>Search results for: <%: Request.QueryString["k"] %></h1>
    </form>
</body>
</html>
