/*
 * Reads a plain-text settings file of key=value lines and skips blank lines and lines starting
 * with #. One pass builds the settings dictionary from every key except actions. A second pass
 * over the same file collects the semicolon-separated action names from the actions lines, in file
 * order. Both methods log and return null when reading fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace uCLI
{
    class ConfigParser
    {

        public static ConfigParser instance;

        /// <summary>
        /// The instance is created on first use, and Program reaches both readers through this
        /// shared instance.
        /// </summary>
        public static ConfigParser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConfigParser();
                }
                return instance;
            }

        }
        
        #region public interface
        /// <summary>
        /// Returns null when the file cannot be read. Duplicate keys throw from Add, which is
        /// caught here, so one repeated key makes the whole config null. Action lines are left to
        /// readActionsFromTxtFile, so several of them may stand in the file.
        /// </summary>
        public Dictionary<String, String> readConfigFromTxtFile(string inputFile)
        {
            Dictionary<String, String> config = new Dictionary<String, String>();
            try
            {
                string[] lines = File.ReadAllLines(inputFile);
                foreach (string line in lines)
                {
                    if (line.Trim() != String.Empty && !line.Trim().StartsWith("#"))
                    {
                        // Only the first two pieces are used, so the line a=b=c stores key a with
                        // value b, and a line without = is skipped.
                        string[] keyValue = line.Split('=');
                        // The actions key is matched without regard to case or surrounding spaces.
                        // Other keys keep their case, so Path and path would be two different
                        // keys.
                        if (keyValue.Length >= 2 && !keyValue[0].ToLower().Trim().Equals("actions"))
                            config.Add(keyValue[0].Trim(), keyValue[1].Trim());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                config = null;
            }
            return config;
        }

        public ArrayList readActionsFromTxtFile(string inputFile)
        {
            ArrayList actions=new ArrayList();
            try
            {
                string[] lines = File.ReadAllLines(inputFile);
                foreach (string line in lines)
                {
                    if (line.Trim() != String.Empty && !line.Trim().StartsWith("#"))
                    {
                        string[] keyValue = line.Split('=');
                        if (keyValue.Length >= 2 && keyValue[0].ToLower().Trim().Equals("actions"))
                        {
                            // For actions = OpenProject; Build;;Save the list becomes OpenProject,
                            // Build, Save, because empty pieces are dropped.
                            string[] actionsString = keyValue[1].Split(';');
                            foreach (string actionString in actionsString)
                            {
                                if (actionString.Trim() != String.Empty)
                                {
                                    actions.Add(actionString.Trim());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                actions = null;
            }
            return actions;
        }
        #endregion
    }
}
