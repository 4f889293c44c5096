<%@ Page Language="C#" Inherits="WebExample.ParametersPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>System parameters</title>
    <link rel="stylesheet" href="Styles.css" />
</head>
<body>
    <form id="form" runat="server">
        <asp:PlaceHolder ID="menuPlace" runat="server" />
        <crr:XMLToolbar ID="toolbar" runat="server" />
        <p>Comment <crr:TextArea ID="comment" runat="server" TextMode="MultiLine" MaxLength="40" FriendlyName="Comment" />
           Notes <crr:TextArea ID="notes" runat="server" TextMode="MultiLine" MaxLength="100" /></p>
        <crr:ViewReportButton ID="viewButton" runat="server" Text="View report" WaitMessage="Fetching the parameters..." OnClick="ViewClicked" />
        <span id="msgboxPlaceholder"></span>
        <crr:FilterChangedMessageBox ID="filterChangedWarning" runat="server" Message="The filter has changed: view the report again." />
        <p><asp:Label ID="message" runat="server" /></p>
        <p><a id="detailsToggle" runat="server" href="#">Details</a></p>
        <asp:Panel ID="details" runat="server">The parameters of the SystemDatabase: click a row to pick it, double-click to open it.</asp:Panel>
        <crr:ExtendedCollapsiblePanel ID="detailsExtender" runat="server" TargetControlID="details" ExpandControlID="detailsToggle" Rows="2" Collapsed="true" />
        <crr:ADFExtendedGridView ID="grid" runat="server" CssClass="grid" DataSourceID="parameterSource" AutoGenerateColumns="false"
            AllowSorting="true" AllowPaging="true" PageSize="5" ShowRowCount="true" EnableTopTenFilter="true" RenderEmptyTable="true"
            EmptyDataText="No parameters" MinGridRows="3" ShowFooter="true" DynamicColumnsEnabled="true">
            <PagerSettings Visible="false" />
            <Columns>
                <crr:ExtendedBoundField DataField="SystemParameterID" HeaderText="Id" SortExpression="SystemParameterID" DataFormatString="{0:N0}" />
                <crr:ExtendedBoundField DataField="Component" HeaderText="Component" SortExpression="Component" Draggable="true" />
                <crr:ExtendedBoundField DataField="Name" HeaderText="Name" SortExpression="Name" Draggable="true" />
                <crr:ExtendedBoundField DataField="Value" HeaderText="Value" Draggable="true" />
                <crr:ExtendedBoundField DataField="Description" HeaderText="Description" Draggable="true" Visible="false" />
            </Columns>
        </crr:ADFExtendedGridView>
        <crr:Pager ID="pager" runat="server" PagerPages="3" OnPageClick="PageClicked" />
        <asp:ObjectDataSource ID="parameterSource" runat="server" TypeName="WebExample.ParameterRows" SelectMethod="Select"
            SortParameterName="sortExpression" EnablePaging="true" SelectCountMethod="Count" OnSelecting="ParametersSelecting" OnSelected="ParametersSelected">
            <SelectParameters>
                <asp:Parameter Name="component" Type="String" DefaultValue="" />
                <asp:Parameter Name="topTen" Type="Boolean" DefaultValue="true" />
            </SelectParameters>
        </asp:ObjectDataSource>
    </form>
</body>
</html>
