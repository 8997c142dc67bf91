/*
 * Writes each message to the NLog logger and, unless the caller passes false, sends it on to App
 * Center as well.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NLog;

namespace BelleVex.SA.Services.Logging
{
    /// <summary>
    /// Writes to the local log and, where asked, to App Center.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        /// <summary>
        /// One logger shared by all instances; where it writes depends on whatever NLog
        /// configuration is active.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetLogger("BelleVex.SA");

        public void LogError(Exception ex, bool sendToAppcenter = true)
        {
            // A null exception gives a null message, which is passed on as it is.
            this.LogError(ex, ex?.Message, sendToAppcenter);
        }

        public void LogError(Exception ex, string message, bool sendToAppcenter = true)
        {
            _logger.Error(ex, message);
            if (sendToAppcenter)
            {
                // The message travels as a "Message" property beside the exception.
                Crashes.TrackError(ex, new Dictionary<string, string> { { "Message", message } });
            }
        }

        public void LogInfo(string message, bool sendToAppcenter = true)
        {
            _logger.Info(message);
            if (sendToAppcenter)
            {
                // The message text itself is used as the event name, for warnings as well as for
                // info.
                Analytics.TrackEvent(message);
            }
        }

        public void LogWarn(string message, bool sendToAppcenter = true)
        {
            _logger.Warn(message);
            if (sendToAppcenter)
            {
                Analytics.TrackEvent(message);
            }
        }
    }
}
