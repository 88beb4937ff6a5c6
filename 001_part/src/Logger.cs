/*
 * Writes log lines to the console, filtered by one process-wide threshold. Each logX method prints
 * only when the level set by setLevel is at least that message's level, so level 3 shows errors,
 * warnings and info but not debug. Every line starts with a local timestamp while m_logTime is
 * true.
 */
using System;

internal static class Logger
{
    public const int MIN_DEBUG_LEVEL = 0;
    public const int MAX_DEBUG_LEVEL = 4;
    public const int levelNone = 0;
    public const int levelError = 1;
    public const int levelWarning = 2;
    public const int levelInfo = 3;
    public const int levelDebug = 4;
    public static class Level { public const int Quiet = levelError, Normal = levelWarning, Verbose = levelDebug; }

    /// <summary>
    /// Starts at error level, so only errors print until setLevel is called.
    /// </summary>
    private static int m_level = Logger.levelError;
    private static bool m_logTime = true;

    public static void setLevel(int level)
    {
        m_level = level;
    }

    public static int getLevel()
    {
        return m_level;
    }

    public static void log(string info)
    {
        String date = "";
        if (m_logTime)
        {
            // The fixed day/month/year pattern gives a timestamp such as "[05/03/2024 14:07:09]"
            // that the message text follows directly.
            date =  "[" + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "]";
        }
        Console.Write(date + info + "\n");
    }

    public static void logDebug(String info)
    {
        if (m_level >= Logger.levelDebug)
        {
            Logger.log("[DEBUG]   " + info);
        }
    }

    public static void logInfo(String info)
    {
        if (m_level >= Logger.levelInfo)
        {
            Logger.log("[INFO]    " + info);
        }
    }

    public static void logWarning(String info)
    {
        if (m_level >= Logger.levelWarning)
        {
            Logger.log("[WARNING] " + info);
        }
    }

    public static void logError(String info)
    {
        if (m_level >= Logger.levelError)
        {
            Logger.log("[ERROR]   " + info);
        }
    }
}
