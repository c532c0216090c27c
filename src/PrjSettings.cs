/*
 * Reads settings from the config file of the executing assembly, which is opened once when the
 * type loads. Each property looks up its key on every access, so saved changes are visible. Only
 * SessionNo is written back.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace Galleza.Ecr.Bridge
{
    public static class PrjSettings
    {
        private static readonly string location = Assembly.GetExecutingAssembly().Location;
        private static readonly Configuration config = ConfigurationManager.OpenExeConfiguration(location);

        /// <summary>
        /// Numeric settings go through UInt16, so a missing key throws and values outside 0 to
        /// 65535 fail conversion.
        /// </summary>
        public static int CardInsertDelay => Convert.ToUInt16(config.AppSettings.Settings["CardInsertDelay"].Value);
        public static bool IsContacless => Convert.ToBoolean(config.AppSettings.Settings["IsContactless"].Value);
        public static int PosEventPort => Convert.ToUInt16(config.AppSettings.Settings["PosEventPort"].Value);
        public static string PosIp => config.AppSettings.Settings["PosIp"].Value;
        public static int PosPort => Convert.ToUInt16(config.AppSettings.Settings["PosPort"].Value);
        public static int LogLevel => Convert.ToUInt16(config.AppSettings.Settings["LogLevel"].Value);
        public static int SessionNo
        {
            get
            {
                try
                {
                    // A missing or non-numeric value reads as 0, so numbering restarts instead of
                    // failing.
                    return Convert.ToInt32(config.AppSettings.Settings["SessionNo"].Value);
                }
                catch
                {
                    return 0;
                }
            }
            set
            {
                config.AppSettings.Settings["SessionNo"].Value = value.ToString();
                // Each set saves the modified entries to disk at once and then refreshes the
                // cached appSettings section.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }

        public static string Currency => config.AppSettings.Settings["Currency"].Value;
        public static string Exponent => config.AppSettings.Settings["Exponent"].Value;

    }

}
