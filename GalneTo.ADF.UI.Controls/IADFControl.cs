/*
 * A contract that lets callers reset any ADF control through DoClear.
 */
namespace GalneTo.ADF.UI.Controls
{
	public interface IADFControl
	{
        void DoClear();
    }
}
