/*
 * Writes tagged messages to standard output through one shared instance that is created on first
 * use. The string constants are the tags that callers pass as type.
 */
using System;

namespace uCLI
{
    class Logger
    {
        public const String INFO = "Info";
        public const String WARNING = "Warning";
        public const String ERROR = "Error";
        public const String BUILD = "Build";
        public const String IMPORT = "Import";
        public const String ANALYZE = "Analyze";
        private static Logger instance;

        public static Logger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Logger();
                }
                return instance;
            }

        }
        #region public interface
        /// <summary>
        /// A call with ERROR and the text x prints the line [Error]: x.
        /// </summary>
        public void logMessage(String type, String message)
        {
            Console.Out.WriteLine("[" + type + "]: " + message);
        }
        #endregion

    }
}
