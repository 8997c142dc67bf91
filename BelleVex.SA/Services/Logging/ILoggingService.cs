/*
 * Logging contract for errors, with or without a message, and for info and warning text; every
 * overload takes a sendToAppcenter flag that defaults to true.
 */
using System;

namespace BelleVex.SA.Services.Logging
{
    public interface ILoggingService
    {
        void LogError(Exception ex, bool sendToAppcenter = true);

        void LogError(Exception ex, string message, bool sendToAppcenter = true);

        void LogInfo(string message, bool sendToAppcenter = true);

        void LogWarn(string message, bool sendToAppcenter = true);
    }
}
