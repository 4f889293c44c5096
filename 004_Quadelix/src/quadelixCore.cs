using System.Windows.Forms;

using Quadelix.Classes;

namespace Quadelix
{
    /// <summary>
    /// This delegate shows that the new devices are to be called based on m_QuadeLixManager call
    /// </summary>
    /// <param name="s"></param>
    public delegate void NewDevice(string s);

    /// <summary>
    /// This delegate shows that the new seach reuslts are to be called based on m_QuadeLixManager call
    /// </summary>
    /// <param name="xW"></param>
    public delegate void NewSearch(xmlWorker xW);

    /// <summary>
    /// General delegate notification of clean devices
    /// </summary>
    public delegate void CleanDevices();

}
