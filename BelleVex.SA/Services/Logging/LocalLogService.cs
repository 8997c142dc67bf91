using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xamarin.Essentials;

namespace BelleVex.SA.Services.Logging
{
    /// <summary>
    /// The log file on the device: NLog writes to it, and it can be sent to support by mail.
    /// </summary>
    public class LocalLogService
    {
        private static string _logFile;

        /// <summary>
        /// Starts file logging; the file is named after the app's assembly and kept in the app's
        /// data folder.
        /// </summary>
        public void Initialize(Assembly assembly)
        {
            _logFile = Path.Combine(FileSystem.AppDataDirectory, "logs", assembly.GetName().Name + ".log");
            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = _logFile,
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}",
                ArchiveAboveSize = 1024 * 1024,
                MaxArchiveFiles = 2,
            };
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
            LogManager.Configuration = config;
        }

        /// <summary>
        /// Opens a mail to support with the log file attached.
        /// </summary>
        public static async Task SendLogs(string client, string user)
        {
            LogManager.Flush();
            var message = new EmailMessage
            {
                Subject = $"Logs {client} / {user}",
                Body = $"Client: {client}\nUser: {user}",
            };
            if (_logFile != null && File.Exists(_logFile))
            {
                message.Attachments.Add(new EmailAttachment(_logFile));
            }
            await Email.ComposeAsync(message);
        }
    }
}
