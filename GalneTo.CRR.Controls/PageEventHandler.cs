namespace GalneTo.CRR.Controls
{
    /// <summary>Handles a click on a page number of the Pager.</summary>
    public delegate void PageEventHandler(object sender, PagerEventArgs e);
}
