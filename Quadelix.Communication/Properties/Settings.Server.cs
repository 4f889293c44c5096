/*
 * Adds five read-only, application-scoped server settings to the partial Settings class: a flag,
 * two whole-number thresholds and two addresses of the station directory. Each getter reads its
 * value from the ApplicationSettingsBase indexer by the property's own name and casts it to the
 * property type. When nothing is configured, the value in the DefaultSettingValue attribute is
 * used, so MinBitrate reads 60 and MinListeners reads 0.
 */
namespace Quadelix.Properties {
    
    /// <summary>
    /// Class to provide access to the server&apos;s configuration properties.
    /// </summary>
    internal sealed partial class Settings {
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IPMonitor {
            get {
                return ((bool)(this["IPMonitor"]));
            }
        }
        
        /// <summary>
        /// Template with a {0} slot; ShoutcastStationLoader.Build fills it with each genre's name
        /// attribute from the list loaded at Genres, then loads the result as XML.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.shoutcast.com/sbin/newxml.phtml?genre={0}")]
        public string StationList {
            get {
                return ((string)(this["StationList"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int MinBitrate {
            get {
                return ((int)(this["MinBitrate"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MinListeners {
            get {
                return ((int)(this["MinListeners"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.shoutcast.com/sbin/newxml.phtml")]
        public string Genres {
            get {
                return ((string)(this["Genres"]));
            }
        }
    }
}
