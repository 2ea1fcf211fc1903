using System.Configuration;


namespace Infrastructure.Configuration
{
    /// <summary>
    /// Provides a set of static (Shared in Visual Basic) methods for Configuration extensions
    /// </summary>
    public static class StringExtensions
    {
        #region ToConnectionString

        /// <summary>
        /// Retrieves connection string corresponds to the connection string name provided.
        /// </summary>
        /// <param name="name">Connection name</param>
        public static string ToConnectionString(this string name)
        {
            // The indexer returns null for an unknown name, so a missing entry surfaces here as
            // NullReferenceException.
            return ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }
        #endregion

        #region ToAppSettingValue

        /// <summary>
        /// Provides access to this .NET configuration system appSetting information
        /// </summary>
        /// <param name="name">AppSetting name</param>
        public static string ToAppSettingValue(this string name)
        {
            // Returns null when the key is absent; callers must handle that themselves.
            return ConfigurationManager.AppSettings[name];
        }
        #endregion
    }


    
    
}
