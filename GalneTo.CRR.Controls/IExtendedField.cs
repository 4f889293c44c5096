namespace GalneTo.CRR.Controls
{
    /// <summary>
    /// A grid column that ADFExtendedGridView can move, hide and show: the field it shows, whether
    /// the user may drag it, and going back to its first visibility.
    /// </summary>
    public interface IExtendedField
    {
        string DataField { get; }

        bool Draggable { get; }

        void ResetVisibility();
    }
}
