<%@ Page Language="C#" Inherits="WebExample.ReportDialog" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Report</title>
    <link rel="stylesheet" href="Styles.css" />
</head>
<body>
    <form id="form" runat="server">
        <adf:ADFMenu ID="dialogMenu" runat="server" />
        <adf:ADFToolbar ID="dialogToolbar" runat="server" />
        <p><adf:ADFLabel ID="modeLabel" runat="server" /></p>
        <p>Name <adf:ADFTextBox ID="nameBox" runat="server" /></p>
        <p>Category <adf:ADFTextBox ID="categoryBox" runat="server" /></p>
        <p>Description <adf:ADFTextBox ID="descriptionBox" runat="server" /></p>
        <p>Sort order <adf:ADFIntegerEdit ID="sortOrderEdit" runat="server" /></p>
        <p><adf:ADFCheckbox ID="activeBox" runat="server" Text="Active" /></p>
        <adf:ADFButton ID="saveButton" runat="server" Text="Save" OnClick="SaveClicked" />
        <p><adf:ADFLabel ID="message" runat="server" /></p>
    </form>
</body>
</html>
