namespace GalneTo.CRR.Controls.GridViewColumnProvider
{
    /// <summary>A change of a user's column layout: show a column, hide it, or go back to the default.</summary>
    public enum GridViewColumnProviderAction
    {
        Add,
        Remove,
        Delete
    }
}
