namespace GalneTo.ADF.Core
{
    /// <summary>
    /// Generated base class for SystemReports object.
    /// </summary>
    /// <remarks>
    /// This class is used to deal with a list of <see cref="SystemReports"/> objects.
    /// </remarks>
	public partial class SystemReports
	{
	}
}
