/*
 * Entry point of the command-line tool. It reads a settings file named by the first argument and
 * builds a Process from its settings. It runs each listed action in order, then releases the
 * server and sets the process exit code to 0 or -1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace uCLI
{
    class Program
    {
        private static String version = "0.0.2";
        private static Process process;

        private static void Main(string[] args)
        {
            showWelcomeMessage();
            if (args.Length < 1)
            {
                displayHelp();
                Environment.ExitCode = -1;
                return;
            }

            String inputFile = "";
            Dictionary<String, String> config = null;
            System.Collections.ArrayList actions = null;
            // Only args[0] is read. It must begin with -configTxt:, whose 11 characters are cut
            // off, so -configTxt:config.txt reads config.txt.
            if (args[0].StartsWith("-configTxt:"))
            {
                inputFile = args[0].Substring(11);
                config = ConfigParser.Instance.readConfigFromTxtFile(inputFile);
                // The file is read twice, once for settings and once for actions, and a null from
                // either read stops the run.
                actions = ConfigParser.Instance.readActionsFromTxtFile(inputFile);
            }
            else
            {
                displayHelp();
                Environment.ExitCode = -1;
                return;
            }

            if (actions == null || config == null)
            {
                Logger.Instance.logMessage(Logger.ERROR, "Config file cannot be read.");
                Environment.ExitCode = -1;
                return;
            }

            int exitCode = 0;
            process = new Process(config);
            // After the first action returns -1, later actions are skipped unless they are Save or
            // start with Export, and their results are ignored. For example, with
            // OpenProject;Build;Save;ExportProject and a failing Build, both Save and
            // ExportProject still run and the exit code stays -1.
            foreach (string actionName in actions)
            {
                if (exitCode != -1)
                {                
                    exitCode = process.processAction(actionName);
                }
                //save & export must be executed even if there was an error
                else if("Save".Equals(actionName) || actionName.StartsWith("Export"))
                {
                    process.processAction(actionName);
                }
            }

            // Reached whenever actions were processed, so the broker is released even after a
            // failure.
            process.finishProcess();

            Environment.ExitCode = exitCode;
            
        }

        private static void displayHelp()
        {
            Console.Out.WriteLine("Usage:");
            Console.Out.WriteLine(" uCLI.exe -configTxt:config.txt");
        }

        private static void showWelcomeMessage()
        {
            Console.Out.WriteLine("");
            Console.Out.WriteLine("============================================================");
            Console.Out.WriteLine("  Unity command line interface " + version);
            Console.Out.WriteLine("  Copyright DORLAFEN 2013");
            Console.Out.WriteLine("  Contact: helpdesk@tools.example");
            Console.Out.WriteLine("============================================================");
            Console.Out.WriteLine("");
        }
    }

}
