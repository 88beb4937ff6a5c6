/*
 * Carries out named actions on a project through the COM server interfaces. processAction maps an
 * action name to one method, and each method returns 0 or -1. openProject or createProject must
 * come first, because they set the pBroker, application and project fields that the other actions
 * read, and those fields are null until then. File paths come from Config, and most actions catch
 * exceptions, log them and return -1. Build, analyze and import actions also copy the server's
 * output-window text to the log, and finishProcess releases the broker at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace uCLI
{
    class Process
    {
        #region constants

        /// <summary>
        /// Action names as they are written in the actions line. The switch in processAction
        /// compares them exactly, including case.
        /// </summary>
        public const String ANALYZE = "Analyze";
        public const String OPEN_PROJECT = "OpenProject";
        public const String BUILD = "Build";
        public const String SAVE = "Save";
        public const String CREATE = "Create";
        public const String CREATE_EXPORT_IMPORT = "CreateWithExportImport";
        public const String CLOSE = "Close";
        public const String DELETE_FUNCTIONAL_MODULES = "DeleteLogic";

        /// <summary>
        /// Import actions. The two second-instance variants differ only in the import strategy they
        /// pass to import2nd.
        /// </summary>
        public const String IMPORT1ST = "Import1st";
        public const String IMPORT2ND = "Import2nd";
        public const String IMPORT2ND_KEEP_ALL = "Import2ndKeepAll";
        public const String IMPORT_LOGIC = "ImportLogic";
        public const String IMPORT_COMMUNICATION = "ImportCommunication";
        public const String IMPORT_CONFIGURATION = "ImportConfiguration";
        public const String IMPORT_NETWORK = "ImportNetwork";

        /// <summary>
        /// Actions that open a connection to the PLC through the application before acting.
        /// </summary>
        public const String CHECK_WITH_ONLINE = "CheckWithOnline";
        public const String DOWNLOAD_TO_PLC = "DownloadToPLC";

        public const String EXPORT_VARIABLES = "ExportVariables";
        public const String EXPORT_COMMUNICATION = "ExportCommunication";
        public const String EXPORT_PROJECT = "ExportProject";
        public const String EXPORT_CONFIGURATION = "ExportConfiguration";


        #endregion

        #region private members
        
        /// <summary>
        /// Built from the dictionary given to the constructor, not through Config.getInstance.
        /// </summary>
        Config config;
        /// <summary>
        /// Set by openProject or createProject, each of which makes a new broker. finishProcess
        /// releases it when it is set.
        /// </summary>
        UnityProBroker.PServerBroker pBroker;
        UnityProServer.IApplication application;
        /// <summary>
        /// The project taken from application[1]. Every action except open and create works on it.
        /// </summary>
        UnityProServer.IProject project;
   
        #endregion

        /// <summary>
        /// Only stores the settings. No server connection is made until an open or create action
        /// runs.
        /// </summary>
        public Process(Dictionary<String, String> readConfig)
        {
            config = new Config(readConfig);
        }

        /// <summary>
        /// Returns the chosen action's code. An unknown name is only logged as a warning and
        /// returns 0, so it does not stop the actions that follow.
        /// </summary>
        public int processAction(String actionName)
        {
            int exitCode = 0;
            switch (actionName)
            {
                //MANAGMENT
                case OPEN_PROJECT:
                    exitCode = openProject();
                    break;
                case BUILD:
                    exitCode = build();
                    break;
                case SAVE:
                    exitCode = saveProject(config.getApplicationPath());
                    break;
                case CREATE:
                    exitCode = createProject(false);
                    break;
                case CREATE_EXPORT_IMPORT:
                    exitCode = createProject(true);
                    break;
                case ANALYZE:
                    exitCode = analyzeProject();
                    break;

                   
                //IMPORT
                case IMPORT1ST:
                    exitCode = import1st();
                    break;
                case IMPORT2ND:
                    exitCode = import2nd(UnityProServer.epsrImportOption.psrImportOptionOverwrite);
                    break;
                case IMPORT2ND_KEEP_ALL:
                    exitCode = import2nd(UnityProServer.epsrImportOption.psrImportOptionKeepPrevious);
                    break;
                case IMPORT_LOGIC:
                    exitCode = importLogic();
                    break;
                case IMPORT_CONFIGURATION:
                    exitCode = importConfiguration();
                    break;
                case IMPORT_COMMUNICATION:
                    exitCode = importCommunication();
                    break;
                case IMPORT_NETWORK:
                    exitCode = importNetwork();
                    break;

                //CONNECT
                case CHECK_WITH_ONLINE:
                    exitCode = checkOnline();
                    break;
                // DeleteLogic sits among the connect cases here, but it works only on the
                // project's functional modules.
                case DELETE_FUNCTIONAL_MODULES:
                    exitCode = deleteLogic();
                    break;
                case DOWNLOAD_TO_PLC:
                    exitCode = downloadToPlc();
                    break;

                //EXPORT
                case EXPORT_VARIABLES:
                    exitCode = exportVariables();
                    break;
                case EXPORT_COMMUNICATION:
                    exitCode = exportCommunication();
                    break;
                case EXPORT_PROJECT:
                    exitCode = exportProject();
                    break;
                case EXPORT_CONFIGURATION:
                    exitCode = exportConfiguration();
                    break;
                default:
                    Logger.Instance.logMessage(Logger.WARNING, "Action: " + actionName + " does not exist.");
                    break;
            }
            return exitCode;
        }

        /// <summary>
        /// Opens a primary connection to the PLC, stops the PLC, transfers the whole project from
        /// PC to PLC and starts the PLC again. The steps run in this order inside one try, so if
        /// the transfer throws, the Run command is not sent and the method returns -1.
        /// </summary>
        private int downloadToPlc()
        {
            int exitCode = 0;
            try
            {
                // Reading the address throws when no project has been opened yet, and the catch
                // below turns that into -1.
                Logger.Instance.logMessage(Logger.INFO, "Opening connection to " + application.PlcConnectionAddress);
                application.TargetConnectionOpen(
                    UnityProServer.epsrTargetConnection.psrConnectToPlc,
                    "downloadToPLC",
                    UnityProServer.epsrConnectionMode.psrConnectionModePrimary,
                    project);

                Logger.Instance.logMessage(Logger.INFO, "Stopping PLC");
                application.TargetSendCommand(UnityProServer.epsrPlcCommand.psrPlcCommandStop, project);

                Logger.Instance.logMessage(Logger.INFO, "Downloading program to PLC");
                project.TransferAllPCtoPLC();

                Logger.Instance.logMessage(Logger.INFO, "Starting PLC");
                application.TargetSendCommand(UnityProServer.epsrPlcCommand.psrPlcCommandRun, project);


                Logger.Instance.logMessage(Logger.INFO, "End DOWNLOAD");
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            return exitCode;
        }

        #region managment methods

        /// <summary>
        /// Opens the project file at applicationPath through a new broker and takes its project
        /// with indexer argument 1.
        /// </summary>
        private int openProject()
        {
            Logger.Instance.logMessage(Logger.INFO, "Opening project " + config.getApplicationPath());
            int exitCode = 0;
            try
            {
                pBroker = new UnityProBroker.PServerBroker();
                // The broker gets the absolute path that Config resolves from the current
                // directory.
                application = pBroker.OpenApplication(config.getApplicationPath());
                project = application[1];
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            return exitCode;
        }

        /// <summary>
        /// Connects to the PLC and logs whether the server reports the open project as equal to the
        /// one in the PLC. A difference is only a warning and still returns 0.
        /// </summary>
        private int checkOnline()
        {
            int exitCode = 0;
            try
            {
                Logger.Instance.logMessage(Logger.INFO, "Checking if project '" + project.Name+ "' is equal to online.");
                application.TargetConnectionOpen(
                                     UnityProServer.epsrTargetConnection.psrConnectToPlc,
                                     "checkOnline",
                                     UnityProServer.epsrConnectionMode.psrConnectionModePrimary,
                                     project);

                // Only the value 1 counts as equal, and any other value is reported as different.
                if (application.IsTargetConnectedEqual == 1)
                {
                    Logger.Instance.logMessage(Logger.INFO, "Projects are equal.");
                }
                else
                {
                    Logger.Instance.logMessage(Logger.WARNING, "Projects are different.");
                }

                Logger.Instance.logMessage(Logger.INFO, "End CHECK_ONLINE");
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            return exitCode;

        }
       
        /// <summary>
        /// The file name is applicationPath without its last four characters plus a suffix, so
        /// C:\p\app.stu becomes C:\p\app_exportedVariables.xsy. The other export methods build
        /// their paths by the same rule.
        /// </summary>
        private int exportVariables()
        {
            String exportPath = config.getApplicationPath().Substring(0, config.getApplicationPath().Length - 4) + "_exportedVariables.xsy";
            Logger.Instance.logMessage(Logger.INFO, "Exporting variables " + exportPath);
            int exitCode = 0;
            try
            {
                UnityProServer.IVariables variables = project.Variables;
                variables.Export(exportPath, 1);
                Marshal.ReleaseComObject(variables);
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            return exitCode;
        }

        private int exportConfiguration()
        {
            String exportPath = config.getApplicationPath().Substring(0, config.getApplicationPath().Length - 4) + "_exportedConfiguration.xhw";
            Logger.Instance.logMessage(Logger.INFO, "Exporting configuration " + exportPath);
            int exitCode = 0;
            try
            {
                // Option 128 is the same value that exportProject and createProject pass.
                UnityProServer.IConfiguration configuration = project.Configuration;
                configuration.Export(exportPath, 128);
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            return exitCode;
        }

        /// <summary>
        /// Uses exportProjectPath when it is set. Config returns an empty string for a missing key,
        /// so the empty check falls back to applicationPath without its extension plus
        /// _exportedProject.xef.
        /// </summary>
        private int exportProject()
        {
            String exportPath = config.getExportProjectPath();
            if (exportPath == null || exportPath.Equals(""))
            {
                exportPath = config.getApplicationPath().Substring(0, config.getApplicationPath().Length - 4) + "_exportedProject.xef";
            }
            Logger.Instance.logMessage(Logger.INFO, "Exporting project " + config.getApplicationPath() + " to " + exportPath);
            int exitCode = 0;
            try
            {
                project.Export(exportPath, 128);
                Logger.Instance.logMessage(Logger.INFO, "End EXPORT");
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            return exitCode;
        }

        /// <summary>
        /// Walks from the program to the tasks, takes the PSR_MAST_TASK task at index 0 and exports
        /// each of its sections whose name starts with Communication_. Every matching section is
        /// exported to the same path.
        /// </summary>
        private int exportCommunication()
        {
            String exportPath = config.getApplicationPath().Substring(0, config.getApplicationPath().Length - 4) + "_exportedCommunication.xst";
            Logger.Instance.logMessage(Logger.INFO, "Exporting communication " + exportPath);
            int exitCode = 0;
            try
            {
                UnityProServer.IProgram program = project.Program;
                UnityProServer.ITasks tasks = program.Tasks;
                // The task is chosen by type and index 0, so sections of other tasks are not
                // searched.
                UnityProServer.ITask task = tasks.Item(UnityProServer.epsrTaskType.PSR_MAST_TASK, 0);
                UnityProServer.ISections sections = task.Sections;

                foreach (UnityProServer.ISection section in sections)
                {
                    if (section.Name.StartsWith("Communication_"))
                    {
                        section.Export(exportPath, 0);
                    }
                    // Each enumerated section is released whether or not it matched.
                    Marshal.ReleaseComObject(section);
                }
                // The parent objects are released after the loop, once the sections are no longer
                // in use.
                Marshal.ReleaseComObject(program);
                Marshal.ReleaseComObject(sections);
                Marshal.ReleaseComObject(task);
                Marshal.ReleaseComObject(tasks);
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            return exitCode;
        }

        /// <summary>
        /// Runs BuildAll and then logs the server's BUILD output. The output is read after the try,
        /// so build messages are printed even when BuildAll throws.
        /// </summary>
        private int build()
        {
            Logger.Instance.logMessage(Logger.INFO, "Building project " + config.getApplicationPath());
            int exitCode = 0;
            try
            {
                project.BuildAll();
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            printMessages(application.OutputWindow.GetContentsAsString("BUILD"), Logger.BUILD);

            return exitCode;
        }
        /// <summary>
        /// Logs each line under logLevel. A null array logs nothing.
        /// </summary>
        private void printMessages(String[] messages, String logLevel)
        {
            if (messages != null)
            {
                foreach (string message in messages)
                {
                    Logger.Instance.logMessage(logLevel, message);
                }
            }
        }
        /// <summary>
        /// Saves the project to the given path. processAction passes applicationPath, so a project
        /// created from a baseline is written to that path.
        /// </summary>
        private int saveProject(String applicationPath)
        {
            Logger.Instance.logMessage(Logger.INFO, "Saving project " + applicationPath);
            int exitCode = 0;
            try
            {
                project.SaveAs(applicationPath);
                Logger.Instance.logMessage(Logger.INFO, "End SAVE");

            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            return exitCode;
        }

        /// <summary>
        /// Builds the working project from baselinePath, chosen by its extension. A .sta baseline
        /// is refused with -1, a .xef baseline is imported into a new application, and a .stu
        /// baseline is opened directly. With withExportImport, a .stu baseline is exported to a
        /// temporary .xef file and imported back. Any other extension only creates the broker,
        /// leaves application and project unchanged and returns 0.
        /// </summary>
        private int createProject(bool withExportImport)
        {
            Logger.Instance.logMessage(Logger.INFO, "Creating project " + config.getApplicationPath());
            Logger.Instance.logMessage(Logger.INFO, "Using baseline " + config.getBaselinePath());
            
            // This check runs before any broker is created, so a .sta baseline returns -1 without
            // touching the server.
            if (config.getBaselinePath().ToLower().EndsWith(".sta"))
            {
                Logger.Instance.logMessage(Logger.ERROR, "STA format is not supported.");
                return -1;
            }
            
            int exitCode = 0;
            try
            {
                pBroker = new UnityProBroker.PServerBroker();
            
                // ToLower makes the extension checks ignore case, so BASE.XEF takes this branch.
                if (config.getBaselinePath().ToLower().EndsWith(".xef"))
                {
                    // NewApplication starts an empty application, and the .xef baseline is
                    // imported into it.
                    application = pBroker.NewApplication();
                    application.ImportProject(config.getBaselinePath());
                    project = application[1];
                }

                else if (config.getBaselinePath().ToLower().EndsWith(".stu"))
                {
                    // The baseline file itself is opened. A later Save action writes the project
                    // to applicationPath.
                    application = pBroker.OpenApplication(config.getBaselinePath());
                    project = application[1];
                    if (withExportImport)
                    {
                        // The GUID makes the temporary file name unique per run; the file is
                        // deleted once it is imported.
                        string exportPath = Path.GetTempPath() + "uCLI" + Guid.NewGuid().ToString() + ".xef";
                        // The open project is exported, its COM reference is released and the
                        // project is closed before the export is imported, so the application then
                        // holds only the imported copy.
                        project.Export(exportPath, 128);
                        Marshal.ReleaseComObject(project);
                        application.ProjectClose();
                        application.ImportProject(exportPath);
                        File.Delete(exportPath);
                        // The project field must be read again, because the reference taken before
                        // the close was released.
                        project = application[1];
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            
                return exitCode;
        }

        #endregion

        #region hooks
        /// <summary>
        /// Releases the broker if one was created. The application and project are not released
        /// here.
        /// </summary>
        public void finishProcess()
        {
            #region close project
            if (pBroker != null)
            {
                Marshal.ReleaseComObject(pBroker);
            }
            #endregion
            Logger.Instance.logMessage(Logger.INFO, "Processing finished");
        }

        #endregion

        #region import methods

        /// <summary>
        /// Always uses the overwrite strategy, unlike import2nd, whose strategy the caller picks.
        /// </summary>
        public int import1st()
        {
            Logger.Instance.logMessage(Logger.INFO, "Importing 1st instances file " + config.getFirstInstanceFilePath());
            UnityProServer.epsrImportOption importStrategy = UnityProServer.epsrImportOption.psrImportOptionOverwrite;
            return importFile(config.getFirstInstanceFilePath(), importStrategy);
        }

        public int import2nd(UnityProServer.epsrImportOption importStrategy)
        {
            Logger.Instance.logMessage(Logger.INFO, "Importing 2nd instances file " + config.getSecondInstanceFilePath());
            return importFile(config.getSecondInstanceFilePath(), importStrategy);
        }

        /// <summary>
        /// Follows the same path as import1st, with logicFilePath as the source.
        /// </summary>
        public int importLogic()
        {
            Logger.Instance.logMessage(Logger.INFO, "Importing logic file " + config.getLogicFilePath());
            UnityProServer.epsrImportOption importStrategy = UnityProServer.epsrImportOption.psrImportOptionOverwrite;
            return importFile(config.getLogicFilePath(), importStrategy);
        }

        /// <summary>
        /// Deleting modules while enumerating the live collection depends on the server's
        /// enumerator tolerating removal. Any exception becomes -1.
        /// </summary>
        public int deleteLogic()
        {
            Logger.Instance.logMessage(Logger.INFO, "Deleting functional modules");
            int exitCode = 0;
            try
            {
                UnityProServer.IFctModules fctModules = project.FctModules;
                // Each module is logged by name before it is detached and deleted, so if a
                // deletion throws, the log shows how far the loop got.
                foreach (UnityProServer.IFctModule module in fctModules)
                {
                    Logger.Instance.logMessage(Logger.INFO, "Deleting module: " + module.Name);
                    module.DetachAllObjects();
                    module.Delete();
                }
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            return exitCode;
        }

        /// <summary>
        /// Imports the file named by configurationFilePath into the project's configuration. The
        /// configuration object is released only after a successful import.
        /// </summary>
        public int importConfiguration()
        {
            Logger.Instance.logMessage(Logger.INFO, "Importing hardware file " + config.getHardwareFilePath());
            int exitCode = 0;
            try
            {
                UnityProServer.IConfiguration configuration = project.Configuration;
                configuration.Import(config.getHardwareFilePath());
                Marshal.ReleaseComObject(configuration);
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            return exitCode;
        }

        /// <summary>
        /// Imports communicationFilePath into the sections of the PSR_MAST_TASK task at index 0
        /// with the overwrite option. It then logs the server's SOURCE output even when the import
        /// fails.
        /// </summary>
        public int importCommunication()
        {
            Logger.Instance.logMessage(Logger.INFO, "Importing communication file " + config.getCommunicationFilePath());
            int exitCode = 0;
            UnityProServer.IProgram program;
            UnityProServer.ITasks tasks;
            UnityProServer.ITask task;
            UnityProServer.ISections sections;
            try
            {
                program = project.Program;
                tasks = program.Tasks;
                task = tasks.Item(UnityProServer.epsrTaskType.PSR_MAST_TASK, 0);
                sections = task.Sections;

                // The file goes to the same sections that exportCommunication searches for
                // Communication_ names.
                sections.ImportWithStrategy(config.getCommunicationFilePath(), UnityProServer.epsrImportOption.psrImportOptionOverwrite);
                Marshal.ReleaseComObject(program);
                Marshal.ReleaseComObject(tasks);
                Marshal.ReleaseComObject(task);
                Marshal.ReleaseComObject(sections);

            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            printMessages(application.OutputWindow.GetContentsAsString("SOURCE"), Logger.IMPORT);

            return exitCode;
        }

        /// <summary>
        /// Imports networkFilePath into the project's network collection. The collection object is
        /// released only when the import succeeds.
        /// </summary>
        public int importNetwork()
        {
            Logger.Instance.logMessage(Logger.INFO, "Importing network file " + config.getNetworkFilePath());
            int exitCode = 0;
            try
            {
                UnityProServer.INetworks networks = project.Networks;
                networks.ImportWithStrategy(config.getNetworkFilePath(), UnityProServer.epsrImportOption.psrImportOptionOverwrite);
                Marshal.ReleaseComObject(networks);
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            return exitCode;
        }

        /// <summary>
        /// Shared by import1st, import2nd and importLogic. It imports a functional-module file with
        /// the given strategy, then logs the server's SOURCE output whether or not the import
        /// threw.
        /// </summary>
        private int importFile(String fileName, UnityProServer.epsrImportOption importStrategy)
        {
            int exitCode = 0;
            try
            {
                project.FctModules.ImportWithStrategy(fileName, importStrategy);

            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }

            printMessages(application.OutputWindow.GetContentsAsString("SOURCE"), Logger.IMPORT);

            return exitCode;
        }
        #endregion
        #region analyze

        /// <summary>
        /// Runs the server's analysis of the project and then logs its ANALYZE output, so analysis
        /// messages are printed even after a failure.
        /// </summary>
        private int analyzeProject()
        {
            int exitCode = 0;
            try
            {
                Logger.Instance.logMessage(Logger.INFO, "Analyzing project " + config.getApplicationPath());
                project.Analyze();
            }
            catch (Exception e)
            {
                Logger.Instance.logMessage(Logger.ERROR, e.Message);
                exitCode = -1;
            }
            printMessages(application.OutputWindow.GetContentsAsString("ANALYZE"), Logger.ANALYZE);
            return exitCode;
        }

        #endregion
    }
}
