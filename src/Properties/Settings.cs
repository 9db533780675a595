/*
 * Exposes two read-only connection strings through one shared settings instance. Each value comes
 * from the application's configuration file or, when it is absent there, from its default value.
 */
namespace SyncGenDemo.Properties
{
    /// <summary>
    /// Application settings: the connection strings of the central database and the local cache.
    /// </summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that concurrent access to its properties is
        /// serialized, and every caller of Default shares this one object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Application scope makes this value read-only at run time, which is why there is no
        /// setter. The indexer returns the configured value or the default.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Server=localhost;Database=dbo;User ID=sync;Password=sync")]
        public string ServerConnectionString
        {
            get { return ((string)(this["ServerConnectionString"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=SyncSampleClient.sdf")]
        public string SyncSampleClientConnectionString
        {
            get { return ((string)(this["SyncSampleClientConnectionString"])); }
        }
    }
}
