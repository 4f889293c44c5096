/*
 * Holds a radio station catalogue as an XML document built by a Shoutcast station loader and
 * answers searches with an embedded XSLT stylesheet. The document is built at construction and
 * rebuilt on Reload. While monitoring is on, it is also rebuilt on a timer tick whenever the
 * stored last-update time is a day or more old. Dispose stops monitoring before the base disposes
 * the timer.
 */
using System;
using System.Timers;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using Quadelix.Devices;

namespace Quadelix.Library
{
    public class RadioLibrary : AbstractLibrary, ILibrary, IDisposable
    {
        public RadioLibrary()
        {
            Loader = new ShoutcastStationLoader();

            // The loader gets false here and true in Reload and in the timer handler.
            MusicLibrary = Loader.GetLibrary(false);
        }

        protected override void UpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            DateTime now = DateTime.Now;
            DateTime libraryDate = Convert.ToDateTime(DeviceConfigurationCollection.ActiveConfigurationCollection["RadioLibraryUpdated"]);

            // TimeSpan.Days counts whole days: an update 30 hours ago gives 1 and rebuilds, while
            // 23 hours ago gives 0 and does not.
            if (now.Subtract(libraryDate).Days > 0)
                MusicLibrary = Loader.GetLibrary(true);
        }

        public string Search(string searchVariable, string searchType)
        {
            XslCompiledTransform xslt = new XslCompiledTransform();
            // The stylesheet is read from the assembly's embedded resources and compiled again on
            // every search.
            XmlTextReader xr = new XmlTextReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Xml.RadioSearch.xslt"));

            xslt.Load(xr);
            StringWriter sr = new StringWriter();
            XPathNavigator xpn = MusicLibrary.CreateNavigator();
            XsltArgumentList xArgs = new XsltArgumentList();
            xArgs.AddParam("sSearch", "", searchVariable);
            xArgs.AddParam("sSearchType", "", searchType);
            xslt.Transform(xpn, xArgs, sr);
            return sr.ToString();
        }

        public void Reload()
        {
            MusicLibrary = Loader.GetLibrary(true);
        }

        public void MonitoringOn()
        {
            if (UpdateTimer != null)
                UpdateTimer.Dispose();

            UpdateTimer = new Timer();
            UpdateTimer.Elapsed += new ElapsedEventHandler(UpdateTimer_Elapsed);
            // 150000 ms means a check every two and a half minutes; the day test in the handler
            // decides whether anything is rebuilt.
            UpdateTimer.Interval = 150000;
            UpdateTimer.Enabled = true;
            UpdateTimer.Start();
        }

        public void MonitoringOff()
        {
            if (UpdateTimer == null)
                return;
           UpdateTimer.Enabled = false;
           UpdateTimer.Dispose();
        }

        public int Available
        {
            get
            {

                // Counts Station elements at any depth of the document.
                XmlNodeList xNodes = MusicLibrary.DocumentElement.SelectNodes("//Station");
                int totalCount = 0;
                if (xNodes != null)
                    totalCount = xNodes.Count;


                return totalCount;
            }
        }

        public bool IsAppropriate(string searchType)
        {
            bool result = false;
            // Matching is case-sensitive; any other value, including null, returns false.
            switch (searchType)
            {
                case "Radio":
                    result = true;
                    break;
                case "Genre":
                    result = true;
                    break;
                case "Station":
                    result = true;
                    break;
            }
            return result;
        }
    
        public override void Dispose()
        {
            MonitoringOff();
            base.Dispose();
        }

    }
}
