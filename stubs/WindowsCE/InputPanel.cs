// Stand-in for Microsoft.WindowsCE.Forms (the .NET Compact Framework's, not on the desktop): the
// handheld's on-screen keyboard, which a desktop does not have, so the panel does nothing.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : System.ComponentModel.Component
	{
	}
}
