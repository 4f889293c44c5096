<%@ Page Language="C#" Inherits="WebExample.ReportsPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Reports</title>
    <link rel="stylesheet" href="Styles.css" />
</head>
<body>
    <form id="form" runat="server">
        <adf:ADFToolbar ID="toolbar" runat="server" />
        <adf:ADFMenu ID="reportMenu" runat="server" />
        <h1><adf:ADFLabel ID="header" runat="server" /></h1>
        <adf:ADFTablePanel ID="reportLinks" runat="server" ColumnHeaderVisible="true" RowHeaderVisible="true" />
        <adf:ADFGrid ID="grid" runat="server" CssClass="grid" />
    </form>
</body>
</html>
