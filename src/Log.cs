/*
 * Provides one shared NLog logger. Its static constructor replaces the global NLog configuration
 * with a single rule that sends Debug through Fatal entries to one file.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Galleza.Ecr.Bridge
{
    internal static class Log
    {
        public static Logger Logger { get; private set; }

        static Log()
        {

            var config = new LoggingConfiguration();
            var logfile = new FileTarget("logfile") { FileName = "net_BridgeLog.txt" };

            config.AddRule(LogLevel.Debug, LogLevel.Fatal, logfile);

            // Apply config           
            LogManager.Configuration = config;

            Logger = LogManager.GetCurrentClassLogger();
            
        }

    }
}
