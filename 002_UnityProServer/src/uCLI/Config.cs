/*
 * Turns configured names into absolute file paths. Each getter looks up one fixed key in the
 * dictionary passed in and resolves the value against the current directory. It returns the full
 * path, or logs an error and returns an empty string when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace uCLI
{
    class Config
    {
        public static Config instance;
        private Dictionary<String, String> config;

        public Config(Dictionary<String, String> config)
        {
            this.config = config;
        }

        /// <summary>
        /// Only the first call creates the instance, and any dictionary passed to a later call is
        /// ignored.
        /// </summary>
        public static Config getInstance(Dictionary<String, String> config)
        {
            if (instance == null)
            {
                instance = new Config(config);
            }
            return instance;
        }

        /// <summary>
        /// Path.Combine returns the value unchanged if it is already rooted. Otherwise, with
        /// current directory C:\work and value ..\proj\app.stu, GetFullPath yields C:\proj\app.stu.
        /// </summary>
        private String returnConfigValue(String valueName)
        {
            try
            {
                String currDir = Directory.GetCurrentDirectory();
                String combinedPath = Path.Combine(currDir, config[valueName]);
                combinedPath = Path.GetFullPath(combinedPath);
                return combinedPath;
            }
            catch (Exception)
            {
                Logger.Instance.logMessage(Logger.ERROR, "Configuration " + valueName + " is not set.");
                return "";
            }
        }

        public String getApplicationPath()
        {
            return returnConfigValue("applicationPath");
        }

        public String getExportProjectPath()
        {
            return returnConfigValue("exportProjectPath");
        }

        public String getBaselinePath()
        {
            return returnConfigValue("baselinePath");
        }

        public String getFirstInstanceFilePath()
        {
            return returnConfigValue("firstInstanceFilePath");
        }

        public String getSecondInstanceFilePath()
        {
            return returnConfigValue("secondInstanceFilePath");
        }

        public String getLogicFilePath()
        {
            return returnConfigValue("logicFilePath");
        }

        /// <summary>
        /// Reads the key configurationFilePath, not a key named after hardware.
        /// </summary>
        public String getHardwareFilePath()
        {
            return returnConfigValue("configurationFilePath");
        }

        public String getCommunicationFilePath()
        {
            return returnConfigValue("communicationFilePath");
        }

        public String getNetworkFilePath()
        {
            return returnConfigValue("networkFilePath");
        }

    }
}
