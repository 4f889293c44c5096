<%@ Page Language="C#" Inherits="WebExample.ControlsPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Controls</title>
    <link rel="stylesheet" href="Styles.css" />
</head>
<body>
    <form id="form" runat="server">
        <p>Name <adf:ADFTextBox ID="nameBox" runat="server" /></p>
        <p>Parameter <adf:ADFDropDownList ID="parameterList" runat="server" AddSelectAll="true" DataTextField="Value" DataValueField="Key" />
           Optional <adf:ADFDropDownList ID="optionalList" runat="server" AddNoSelection="true" DataTextField="Value" DataValueField="Key" /></p>
        <adf:ADFButton ID="submitButton" runat="server" Text="Submit" Image="Images/tlbSave.gif" OnClick="SubmitClicked" />
        <adf:ADFButton ID="clearButton" runat="server" Text="Clear" Image="Images/tlbDelete.gif" OnClick="ClearClicked" />
        <p><adf:ADFLabel ID="result" runat="server" /></p>
        <adf:ADFTabContainer ID="tabs" runat="server">
            <adf:ADFTabPanel ID="amountsTab" runat="server" HeaderText="Amounts">
                <p>Price <adf:ADFCurrencyEdit ID="priceEdit" runat="server" /></p>
                <p>Rate <adf:ADFNumericEdit ID="rateEdit" runat="server" /></p>
            </adf:ADFTabPanel>
            <adf:ADFTabPanel ID="countsTab" runat="server" HeaderText="Counts">
                <p>Quantity <adf:ADFIntegerEdit ID="quantityEdit" runat="server" /></p>
                <p><adf:ADFCheckbox ID="urgentBox" runat="server" Text="Urgent" />
                   <adf:ADFRadioButton ID="dailyButton" runat="server" GroupName="period" Text="Daily" />
                   <adf:ADFRadioButton ID="weeklyButton" runat="server" GroupName="period" Text="Weekly" /></p>
            </adf:ADFTabPanel>
        </adf:ADFTabContainer>
        <adf:ADFColumnPanel ID="groupPanel" runat="server" HeaderText="Parameter groups" />
        <adf:ADFGridView ID="timingGrid" runat="server" OnSelectedIndexChanged="TimingSelected" />
    </form>
</body>
</html>
