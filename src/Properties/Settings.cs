/*
 * Stores per-user reader settings through ApplicationSettingsBase: each property reads and writes
 * a named entry through the base indexer and casts it to its type, and unset entries come from the
 * DefaultSettingValue strings. Callers share the single Default instance, change properties and
 * call Save to persist them.
 */
using System.Configuration;

namespace TextReader.Properties
{
    /// <summary>
    /// User settings kept between runs: the last file and line, and the display settings.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes the base class's indexer usable from several threads; the cast is
        /// needed because it returns SettingsBase.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastFile
        {
            // The indexer key matches the property name, which is how the base class finds the
            // setting.
            get { return (string)this["LastFile"]; }
            set { this["LastFile"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int LastLine
        {
            get { return (int)this["LastLine"]; }
            set { this["LastLine"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("16")]
        public double FontSize
        {
            get { return (double)this["FontSize"]; }
            set { this["FontSize"] = value; }
        }

        /// <summary>
        /// In pixels, not a multiplier.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("24")]
        public double LineHeight
        {
            get { return (double)this["LineHeight"]; }
            set { this["LineHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Segoe UI")]
        public string Font
        {
            get { return (string)this["Font"]; }
            set { this["Font"] = value; }
        }

        /// <summary>
        /// Colours are kept as #AARRGGBB strings, here opaque black; MainWindow turns them into
        /// brushes and stores new ones from its colour dialog.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("#FF000000")]
        public string Foreground
        {
            get { return (string)this["Foreground"]; }
            set { this["Foreground"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("#FFFFFFFF")]
        public string Background
        {
            get { return (string)this["Background"]; }
            set { this["Background"] = value; }
        }
    }
}
