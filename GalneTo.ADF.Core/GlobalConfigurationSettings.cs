/*
 * Reports the system database's connection name, but only if the app config defines a connection
 * with that name; otherwise it throws. The config scan runs once and its result is cached in a
 * static nullable flag. The website home page URL is read from the system parameter list.
 */
using System.Configuration;

namespace GalneTo.ADF.Core
{
  public static class GlobalConfigurationSettings
  {
    /// <summary>
    /// Null means the connection strings have not been scanned yet; once set it is never reset.
    /// </summary>
    private static bool? _IsValidConfigFile = null;

    #region Connection Name

    internal static string SystemDatabase
    {
      get
      {
        if (IsValidConfigFile)
        {
          return "SystemDatabase";
        }
        
        throw new ConfigurationErrorsException("Severe error. App config must contain a connection for 'SystemDatabase'. See ADF core documentation for more information.");
      }
    }

    private static bool IsValidConfigFile
    {
      get
      {
        if (!_IsValidConfigFile.HasValue)
        {
          // The flag is preset to false so that a config without the entry also caches its result.
          // Every later SystemDatabase read then throws without rescanning.
          _IsValidConfigFile = false;

          // check whether the config file contains the relevant connection
          for (int i = 0; i < System.Configuration.ConfigurationManager.ConnectionStrings.Count; i++)
          {
            if (System.Configuration.ConfigurationManager.ConnectionStrings[i].Name == "SystemDatabase")
            {
              _IsValidConfigFile = true;
              break;
            }
          }
        }
        
        return _IsValidConfigFile.Value;
      }
    }
    #endregion

    #region Website Home Page

    public static string WebsiteHomePage
    {
      get
      {
        // GetList is called again on each read of this property.
        SystemParameterNameValueList parameters = SystemParameterNameValueList.GetList();
        return parameters.Value(SystemParameterPropertiesMetadata.ParameterName.AppSiteHomePageURL);
      }
    }
    #endregion
  }
}
