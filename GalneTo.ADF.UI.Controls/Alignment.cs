namespace GalneTo.ADF.UI.Controls
{
	/// <summary>
	/// Horizontal alignment of the text in a cell.
	/// </summary>
	public enum Alignment
	{
		/// <summary>
		/// Values are saved to ViewState by name, so renaming a member changes how stored values
		/// read back.
		/// </summary>
		Left,
		Center,
		Right
	}
}
