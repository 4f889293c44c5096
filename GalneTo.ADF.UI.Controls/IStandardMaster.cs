/*
 * Master page contract: breadcrumbs from name-value pairs, plus header text.
 */
using System.Collections.Specialized;

namespace GalneTo.ADF.UI.Controls
{
	public interface IStandardMaster
	{
		void CreateBreadCrumbs(NameValueCollection breadCrumbs);

		string PageContentHeader
		{
			get;
			set;
		}
	}
}
