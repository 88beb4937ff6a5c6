/*
 * Runs the CLI: it parses the arguments, sets the log level from --debug, and prints help or usage
 * and exits for -h or invalid input. Otherwise it dispatches the lowercased command name to the
 * matching TIACommand method, with project, input and output paths made absolute. Each branch
 * records success or failure in TIAStatus, any exception becomes a failure, and exitWithInfo
 * finally ends the process with that status.
 */
using System;
using System.IO;

public class TIAcli
{
    /// <summary>
    /// Static because Main is static and is the only user.
    /// </summary>
    private static OptionParser parsedParams;

    public TIAcli()
    {
    }

    /// <summary>
    /// Resolves relative paths against the current working directory, so "proj\a.ap13" run from
    /// C:\work becomes C:\work\proj\a.ap13. Rooted paths are returned unchanged.
    /// </summary>
    private static string getAbsolutePath(String path)
    {
        // Blank input returns "", so an unset option passed through here stays empty instead of
        // resolving to the working directory.
        if (String.IsNullOrWhiteSpace(path))
        {
            return "";
        }
        bool isRelative = !Path.IsPathRooted(path);
        
        if (isRelative)
        {
            return Path.GetFullPath(path);
        }
        else
        {
            return path;
        }
    }

    static void Main(string[] args)
    {
        // Info level is set before parsing, so the parser's error messages show while its debug
        // messages stay hidden.
        int debugLevel = Logger.levelInfo;
        Logger.setLevel(debugLevel);

        parsedParams = new OptionParser(args);

        // Reset before reading --debug. If that value does not parse, TryParse sets the level to
        // 0, which hides all log output.
        debugLevel = Logger.levelInfo;
        if (parsedParams.paramSet("--debug"))
        {
            Int32.TryParse(parsedParams.getParam("--debug"), out debugLevel);
        }

        // After a successful validation, --debug always has a value because of its default "3".
        Logger.setLevel(debugLevel);

        // Help is checked before validity so "-h" works without required options; "-h" is parsed
        // only after a known command, so getCommand() is set here.
        if (parsedParams.needHelp())
        {
            Console.Write("Command: " + parsedParams.getCommand().getName() + "\n" + parsedParams.getCommand().getDescription() + "\n" + parsedParams.getCommandOptionsHelp(parsedParams.getCommand()) + "\n");
            TIACliStatus.exit(0);
        }
        else if (!parsedParams.paramsValid())
        {
            // A null command means there were no arguments or the first was not a known command.
            if (parsedParams.getCommand() == null)
            {
                Console.Write("\nUsage: tiacli <command> [command args] [-h]\n");
                Console.Write("Option -h displays help for specified command.\n\n");
                parsedParams.showAvailableCommands();
                TIACliStatus.exit(1);
            }
            else
            {
                // Invalid options for a known command print that command's help and exit with 1.
                Console.Write("Command: " + parsedParams.getCommand().getName() + "\n" + parsedParams.getCommand().getDescription() + "\n" + parsedParams.getCommandOptionsHelp(parsedParams.getCommand()) + "\n");
                TIACliStatus.exit(1);
            }
        }

        // Reached only with valid options, since every branch above ends in TIACliStatus.exit,
        // which terminates the process. The name is lowercased to match the literals below,
        // because the parser accepted any case.
        String command = parsedParams.getCommand().getName().ToLower();

        TIACommand tiaCommand = new TIACommand();

        // Any exception from a command becomes exit status 1 with its message as the detail.
        try
        {
            // Every command registered in OptionParser has exactly one branch here.
            if (command == "listdevices")
            {
                tiaCommand.listDevices(getAbsolutePath(parsedParams.getParam("--project")));
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "listtags")
            {
                tiaCommand.listTags(getAbsolutePath(parsedParams.getParam("--project")), parsedParams.getParam("--station"));
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "compilesoftware")
            {
                // --details and --overwrite are flags: only their presence matters, so paramSet is
                // passed rather than their value.
                int numberOfCompileErrors = tiaCommand.compileSoftware(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    parsedParams.getParam("--buildOptions"),
                    parsedParams.paramSet("--details"),
                    parsedParams.getParam("--filter"));
                // Compile errors give a failure status without an exception, so the count appears
                // in the detail text.
                if (numberOfCompileErrors == 0)
                {
                    TIAStatus.setStatusAndInfo(TIAStatus.success, "");
                }
                else
                {

                    TIAStatus.setStatusAndInfo(TIAStatus.failure, "compileSoftware failed: " + numberOfCompileErrors + " errors.");
                }
            }
            else if (command == "compilehardware")
            {
                int numberOfCompileErrors = tiaCommand.compileHardware(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    parsedParams.getParam("--buildOptions"),
                    parsedParams.paramSet("--details"));
                if (0 == numberOfCompileErrors)
                {
                    TIAStatus.setStatusAndInfo(TIAStatus.success, "");
                }
                else
                {
                    TIAStatus.setStatusAndInfo(TIAStatus.failure, "Compilation of hardware failed: " + numberOfCompileErrors + " errors.");
                }
            }
            else if (command == "exportblocks")
            {
                // --exportOptions is always set here, because validation supplies "all" when it is
                // omitted.
                tiaCommand.exportBlocks(
                    getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    parsedParams.getParam("--exportOptions"),
                    getAbsolutePath(parsedParams.getParam("--output")),
                    parsedParams.paramSet("--overwrite"),
                    parsedParams.getParam("--filter")
                );
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "listsubnets")
            {
                tiaCommand.listSubnets(getAbsolutePath(parsedParams.getParam("--project")));
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "importblocks")
            {
                tiaCommand.importBlocks(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    getAbsolutePath(parsedParams.getParam("--input")),
                    parsedParams.getParam("--filter"),
                    parsedParams.paramSet("--overwrite")
                );
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "exportscl")
            {
                tiaCommand.exportSCL(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    getAbsolutePath(parsedParams.getParam("--output")),
                    parsedParams.getParam("--filter"),
                    parsedParams.paramSet("--overwrite")
                );
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "importsources")
            {
                tiaCommand.importExternalSources(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    getAbsolutePath(parsedParams.getParam("--input")),
                    parsedParams.getParam("--filter"),
                    parsedParams.paramSet("--overwrite")
                );
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "generateblocks")
            {
                // For this command, --input is the optional file giving the compile order; when it
                // is unset, getAbsolutePath passes "".
                int numberOfErrors = tiaCommand.generateBlocksFromSources(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    parsedParams.getParam("--filter"),
                    getAbsolutePath(parsedParams.getParam("--input"))
                );

                if (0 == numberOfErrors)
                {
                    TIAStatus.setStatusAndInfo(TIAStatus.success, "");
                }
                else
                {
                    TIAStatus.setStatusAndInfo(TIAStatus.failure, "Generation of blocks failed.");
                }
            }
            else if (command == "importtags")
            {
                tiaCommand.importTags(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    getAbsolutePath(parsedParams.getParam("--input")),
                    parsedParams.getParam("--filter"),
                    parsedParams.paramSet("--overwrite")
                );
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "exporttags")
            {
                tiaCommand.exportTags(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    getAbsolutePath(parsedParams.getParam("--output")),
                    parsedParams.getParam("--exportOptions"),
                    parsedParams.getParam("--filter"),
                    parsedParams.paramSet("--overwrite")
                );
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "renumberdbs")
            {
                Logger.logDebug("Renumbering blocks");
                // --input names the mapping file that renumerateDBs reads.
                tiaCommand.renumerateDBs(getAbsolutePath(parsedParams.getParam("--project")),
                    parsedParams.getParam("--station"),
                    getAbsolutePath(parsedParams.getParam("--input")));
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }
            else if (command == "checklibrary")
            {
                // For checkLibrary, --input is the global library path.
                tiaCommand.checkLibrary(getAbsolutePath(parsedParams.getParam("--project")),
                    getAbsolutePath(parsedParams.getParam("--input")));
                TIAStatus.setStatusAndInfo(TIAStatus.success, "");
            }

        }
        catch (Exception e)
        {
            // This replaces any status a branch might have set, so the exit code reflects the
            // failure.
            TIAStatus.setStatus(TIAStatus.failure);
            TIAStatus.setDetailedInfo(e.Message);
        }

        // The status value is used directly as the process exit code, and exitWithInfo logs the
        // summary as info only when it is 0.
        TIACliStatus.exitWithInfo(TIAStatus.getStatus());
    }
}
