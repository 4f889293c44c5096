using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GalneTo.CRR.Controls
{
    public class CRRControl
    {

        /// <summary>
        /// Goes up the heirarchy to find if the control is located within an UpdatePanel
        /// </summary>
        /// <param name="c">Object to be checked</param>
        /// <returns></returns>
        public static bool InUpdatePanel(Control c)
        {
            bool inUpdatePanel =false;

            while ( c != null )
            {
                inUpdatePanel = c.GetType().FullName.ToLower().Contains("updatepanel");
                if (inUpdatePanel) break;
                
                c = c.Parent;
            }

           return inUpdatePanel;
        }
    }
}
