using System.Configuration;

namespace Norremex.Gpro.Properties
{
    /// <summary>
    /// The user's saved choices.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// True until the user agrees to the disclaimer.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowDisclaimer
        {
            get { return (bool)this["ShowDisclaimer"]; }
            set { this["ShowDisclaimer"] = value; }
        }
    }
}
