/*
 * Master page contract exposing header text and its ADFToolbar.
 */
using System.Web.UI.WebControls;

namespace GalneTo.ADF.UI.Controls
{
	public interface IStandardMasterAdd
	{
		string PageContentHeader
		{
			get;
			set;
		}
		ADFToolbar MasterToolBar{get;}
	}
}
