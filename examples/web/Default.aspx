<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>GalneTo ADF example</title>
    <link rel="stylesheet" href="Styles.css" />
</head>
<body>
    <form id="form" runat="server">
        <h1>GalneTo ADF example</h1>
        <adf:LinkPanel ID="reportsLink" runat="server" Text="Reports" Description="The reports, their categories and the toolbar." Image="Images/tlbOpen.gif" TargetURL="Reports.aspx" />
        <adf:LinkPanel ID="parametersLink" runat="server" Text="System parameters" Description="The report grid with its menu, toolbar, pager and exports." Image="Images/tlbExcel.gif" TargetURL="Parameters.aspx" />
        <adf:LinkPanel ID="controlsLink" runat="server" Text="Controls" Description="Inputs, lists, panels, grid view and tabs." Image="Images/tlbProperties.gif" TargetURL="Controls.aspx" />
    </form>
</body>
</html>
