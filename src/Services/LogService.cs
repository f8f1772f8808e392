/*
 * Appends error reports to one log file per local day in the app data directory. Before each
 * append it deletes every Error_*.log file whose name does not carry the current day, so after a
 * write only today's file is left.
 */
using RENVIREL.Interfaces;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace RENVIREL.Services;
public class LogService : ILogService
{
    private string GetLogFilePath()
    {
        string dateString = DateTime.Now.ToString("yyyy-MM-dd");
        return Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, $"Error_{dateString}.log");
    }
    /// <summary>
    /// The compiler fills methodName with the calling member's name, so a call from
    /// DatabaseValidation records "DatabaseValidation".
    /// </summary>
    public async Task InsertErrorLogAsync(Exception ex, string fileName, [CallerMemberName] string methodName = "")
    {
        DeleteOldLogFiles();

        var logFilePath = GetLogFilePath();
        var logMessage = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} - ERROR: {ex.Message}\n" +
                         $"File: {fileName}\n" +
                         $"Method: {methodName}\n" +
                         $"StackTrace:\n{ex.StackTrace}\n\n";
        await File.AppendAllTextAsync(logFilePath, logMessage);
    }

    public void DeleteOldLogFiles()
    {
        string currentLogFileDate = DateTime.Now.ToString("yyyy-MM-dd");
        string[] logFiles = Directory.GetFiles(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "Error_*.log");

        foreach (var logFile in logFiles)
        {
            string logFileName = Path.GetFileNameWithoutExtension(logFile);
            // A file is kept only when this suffix equals today's string exactly, so a name with
            // any other suffix is deleted.
            string logFileDate = logFileName.Replace("Error_", "");

            // Clean up the logs
            if (logFileDate != currentLogFileDate)
            {
                File.Delete(logFile);
            }
        }
    }
}
