/*
 * Parses a command line of the form "<command> [options]" against two tables built in the
 * constructor: Parameter definitions keyed by long option name, and Commands that list the long
 * names they require and accept. The constructor runs parseParams and then validateParams, which
 * leave the chosen command in programCommand and the option values in paramsParsed. Callers then
 * read the result through paramsValid, getCommand, paramSet and getParam. The help methods build
 * their text from the same two tables, so help always matches what the parser accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Describes one option: its short and long spelling, its help text, the allowed values shown in
/// help, and the value stored when the option is given with no value or, for a command's optional
/// options, left out.
/// </summary>
class Parameter
{
    private string m_shortParam;
    private string m_longParam;
    private string m_desc;
    private string[] m_validValues;
    private string m_defaultValue;

    public Parameter(string shortParam, string longParam, string desc, string validValues = "", string defaultValue="")
    {
        this.m_shortParam = shortParam;
        this.m_longParam = longParam;
        this.m_desc = desc;
        // Splitting on commas with empty entries removed turns the default empty string into an
        // empty array, which formatLineOfOption treats as having no value list.
        this.m_validValues = validValues.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        this.m_defaultValue = defaultValue;
    }

    public string getShort()
    {
        return this.m_shortParam;
    }

    public string getLong()
    {
        return this.m_longParam;
    }

    public string getDesc()
    {
        return this.m_desc;
    }

    public string[] getValues()
    {
        return this.m_validValues;
    }

    public string getDefaultValue()
    {
        return this.m_defaultValue;
    }

}

/// <summary>
/// Names a command and the long option names it requires and accepts; both lists hold keys of
/// OptionParser's parameter table.
/// </summary>
class Command
{
    private string m_name;
    private string[] m_requiredParams;
    private string[] m_optionalParams;
    private string m_desc;

    public Command(string name, string requiredParams, string optionalParams, string desc)
    {
        this.m_name = name;
        this.m_requiredParams = requiredParams.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        // --debug is appended to every command's optional list, so each command accepts it, lists
        // it in help and gets its default level 3 during validation. When optionalParams is empty,
        // the leading empty entry is dropped by the split.
        this.m_optionalParams = (optionalParams + "," + "--debug").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        this.m_desc = desc;
    }

    public String getName()
    {
        return this.m_name;
    }

    public String getDescription()
    {
        return this.m_desc;
    }

    public string[] getRequiredParams()
    {
        return m_requiredParams;
    }

    public string[] getOptionalParams()
    {
        return m_optionalParams;
    }
}

class OptionParser
{
    private Dictionary<String, Command> commands;
    private Dictionary<String, Parameter> parameters;
    private String programCommand = "";
    /// <summary>
    /// Keyed by long option name with case ignored, so a lookup with "--buildOptions" finds the
    /// value stored under "--buildoptions", the spelling that parameterExists returns.
    /// </summary>
    private Dictionary<String, String> paramsParsed = new Dictionary<String, String>(StringComparer.InvariantCultureIgnoreCase);
    /// <summary>
    /// Ends true only when parsing and validation both succeed; see the constructor.
    /// </summary>
    private bool m_paramsValid = false;

    public OptionParser(string[] args)
    {
        // Keys are long names compared without case, so a key like "--buildOptions" is still found
        // by the lower-case "--buildoptions" that the Parameter itself holds.
        this.parameters = new Dictionary<String, Parameter>(StringComparer.InvariantCultureIgnoreCase);
        //in sting seperated by comma there is a list of valid values for parameter options
        this.parameters.Add("--project", new Parameter("-p", "--project", "project path"));
        this.parameters.Add("--station", new Parameter("-s", "--station", "station name"));
        this.parameters.Add("--buildOptions", new Parameter("-b", "--buildoptions", "compile mode", "build,rebuild", "build"));
        this.parameters.Add("--output", new Parameter("-o", "--output", "output dir/file"));
        this.parameters.Add("--input", new Parameter("-i", "--input", "input dir/file"));
        this.parameters.Add("--overwrite", new Parameter("", "--overwrite", "overwrite files?"));
        this.parameters.Add("--filter", new Parameter("-f", "--filter", "filter for regex", "", "*"));
        this.parameters.Add("--details", new Parameter("", "--details", "display details"));
        this.parameters.Add("--exportOptions", new Parameter("", "--exportoptions", "export options", "all,withDefaults,withReadOnly,none", "all"));
        this.parameters.Add("--debug", new Parameter("-d", "--debug", "debug level", "0,1,2,3,4", "3"));
        this.parameters.Add("--help", new Parameter("-h", "--help", "help"));

        // Compared without case, so a first argument of "listdevices" selects listDevices.
        this.commands = new Dictionary<String, Command>(StringComparer.InvariantCultureIgnoreCase);

        this.commands.Add("listDevices", new Command("listDevices", "--project", "", "List all devices in a project."));
        this.commands.Add("listSubnets", new Command("listSubnets", "--project", "", "List all subnets in a project."));
        this.commands.Add("listTags", new Command("listTags", "--project,--station", "", "List Tags of a device."));
        this.commands.Add("compileSoftware", new Command("compileSoftware", "--project,--station", "--buildOptions,--filter,--details", "Compile blocks of a given station. Filter filters blocks by name."));
        this.commands.Add("compileHardware", new Command("compileHardware", "--project,--station", "--buildOptions,--details", "Compile Hardware of a given station."));
        this.commands.Add("exportBlocks", new Command("exportBlocks", "--project,--station,--output", "--details,--overwrite,--exportOptions,--filter,--buildOptions", "Export blocks to an output directory."));
        this.commands.Add("importBlocks", new Command("importBlocks", "--project,--station,--input", "--filter,--overwrite", "Import xml block files from a directory. Input specifies the input directory."));
        this.commands.Add("exportSCL", new Command("exportSCL", "--project,--station,--output", "--details,--buildOptions,--filter,--overwrite", "Generate SCL sources from blocks."));
        this.commands.Add("importSources", new Command("importSources", "--project,--station,--input", "--filter,--overwrite", "Import external source files from a directory. Only valid file formats are STL (*.awl), SCL (*.scl), DB (*.db) and UDT (*.udt) sources."));
        this.commands.Add("generateBlocks", new Command("generateBlocks", "--project,--station", "--filter,--input", "Generate blocks from external sources. Input specifies a file with the compilation order."));
        this.commands.Add("importTags", new Command("importTags", "--project,--station,--input", "--filter,--overwrite", "Import tags from a file."));
        this.commands.Add("exportTags", new Command("exportTags", "--project,--station,--output", "--exportOptions,--filter,--overwrite", "Export tags"));
        this.commands.Add("checkLibrary", new Command("checkLibrary", "--project,--input", "", "update project library"));
        this.commands.Add("renumberDBs", new Command("renumberDBs", "--project,--station,--input", "", "Renumber block numbers. Input is the file with mapping name:number, separated by semicolon '\\'"));

        // Validation runs only after a successful parse. Its result replaces the true that
        // parseParams stores, so the flag ends false when either step fails.
        if (this.parseParams(args))
        {
            this.m_paramsValid = this.validateParams();
        }
    }

    /// <summary>
    /// Reads args[0] as the command and every later argument as an option, optionally followed by
    /// its value, and fills paramsParsed. It returns false at the first problem, leaving only the
    /// options read up to that point.
    /// </summary>
    private bool parseParams(String[] args)
    {
        int argumentsCount = args.Length;
        Logger.logDebug("Number of arguments: " + argumentsCount);
        if (0 == argumentsCount)
        {
            Logger.logError("No arguments passed.");
            return false;
        }

        // When this fails, programCommand stays empty, so getCommand returns null and Main prints
        // the general usage.
        if (this.commands.ContainsKey(args[0]))
        {
            Logger.logDebug("Command: " + args[0]);
            this.programCommand = args[0];
        }
        else
        {
            Logger.logError("Unknown command: " + args[0]);
            return false;
        }

        for (int i = 1; i < argumentsCount; i++)
        {
            // A bare word in option position is rejected, because values are consumed only right
            // after their option.
            if (args[i].StartsWith("-"))
            {
                String paramOption = this.parameterExists(args[i]);
                // Duplicates are caught by canonical long name, so "-p a --project b" fails just
                // as "-p a -p b" does.
                if (this.paramSet(paramOption))
                {
                    Logger.logError("Option given more than once: " + args[i]);
                    return false;
                }
                else if ("" != paramOption)
                {
                    // The next argument is taken as the value unless it starts with "-", so a
                    // value can never begin with a dash. For example, "-s PLC_1 -d" stores
                    // --station=PLC_1 and gives --debug its default "3".
                    if ((i < (argumentsCount - 1)) && (!args[i + 1].StartsWith("-")))
                    {
                        this.paramsParsed.Add(paramOption, args[i + 1]);
                        Logger.logDebug("Added option: " + paramOption.PadRight(20) + args[i + 1]);
                        i = i + 1;
                    }
                    else
                    {
                        // The default may be empty, as for --overwrite or --details; the option is
                        // still recorded, which is all that paramSet callers check.
                        string defaultValue = this.parameters[paramOption].getDefaultValue();
                        this.paramsParsed.Add(paramOption, defaultValue);
                        if ("" != defaultValue)
                        {
                            defaultValue = defaultValue + " (default value)";
                        }
                        Logger.logDebug("Added option: " + paramOption.PadRight(20) + defaultValue);
                    }
                }
                else
                {
                    // An unknown option is reported only at debug level, but it still makes the
                    // whole parse fail.
                    Logger.logDebug("Option: " + args[i] + " does not exist.");
                    return false;
                }
            }
            else
            {
                Logger.logError("\nNot correct format of parameter: " + args[i]);
                return false;
            }
        }
        // A provisional true; the constructor overwrites it with the validation result.
        this.m_paramsValid = true;
        return true;

    }

    /**
     * if option exists then return the long version of it
     * else return empty string
     */
    private string parameterExists(String option)
    {
        // Linear, case-insensitive scan over short and long spellings; it returns the Parameter's
        // own long spelling, for example "-B" becomes "--buildoptions".
        foreach (Parameter parameter in this.parameters.Values)
        {
            if ((option.ToLower() == parameter.getShort().ToLower()) || (option.ToLower() == parameter.getLong().ToLower()))
            {
                return parameter.getLong();
            }
        }
        return "";
    }

    public bool paramSet(string option)
    {
        return this.paramsParsed.ContainsKey(option);
    }

    /// <summary>
    /// Fails when any required option is missing. Otherwise it fills in defaults for the command's
    /// unset optional options, so later getParam calls see those values.
    /// </summary>
    private bool validateParams()
    {
        Logger.logDebug("Validate options...");
        bool errorExist = false;


        // Every missing required option is logged before returning, not just the first.
        foreach (String opt in this.commands[this.programCommand].getRequiredParams())
        {
            if (!this.paramSet(opt)) // for at least one required parameter does not exist
            {
                Logger.logError("Option " + opt + " is required for the command " + this.programCommand);
                errorExist = true;
            }
        }

        if (errorExist)
        {
            return false;
        }

        // For example, a bare "compileSoftware -p x -s y" gains --buildOptions=build, --filter=*
        // and --debug=3. --details has an empty default, so it stays unset and paramSet keeps
        // treating it as off.
        foreach (String opt in this.commands[this.programCommand].getOptionalParams())
        {

            string defaultValue = this.parameters[opt].getDefaultValue();

            if (!this.paramSet(opt) && "" != defaultValue)
            {
                this.paramsParsed.Add(opt, defaultValue);
                Logger.logDebug("Added option: " + opt.PadRight(20) + defaultValue);
            }
        }
        Logger.logDebug("Options validated.");
        return true;
    }

    public bool paramsValid()
    {
        return this.m_paramsValid;
    }

    /// <summary>
    /// Returns null when no known command was parsed, such as when there were no arguments or the
    /// first was unknown.
    /// </summary>
    public Command getCommand()
    {
        if (this.commands.ContainsKey(this.programCommand))
        {
            return this.commands[this.programCommand];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// An unset option yields "", so callers cannot tell unset from an empty value; flags are read
    /// with paramSet instead.
    /// </summary>
    public String getParam(String option)
    {
        if (this.paramsParsed.ContainsKey(option))
        {
            return this.paramsParsed[option];
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// --help is parsed only after a recognised command, so when this is true getCommand is not
    /// null.
    /// </summary>
    public Boolean needHelp()
    {
        return this.paramSet("--help");
    }

    /// <summary>
    /// Builds a usage line with required options bare and optional ones bracketed, for example
    /// "listDevices --project [--debug] " followed by the tab-indented description.
    /// </summary>
    public String getCommandHelp(String command)
    {
        String helpInfo = command + " ";
        foreach (String param in this.commands[command].getRequiredParams())
        {
            helpInfo = helpInfo + param + " ";
        }
        foreach (String param in this.commands[command].getOptionalParams())
        {
            helpInfo = helpInfo + "[" + param + "] ";
        }
        helpInfo = helpInfo + "\n\t" + this.commands[command].getDescription() + "\n";

        return helpInfo;
    }

    /// <summary>
    /// Example: "--buildOptions" gives "-b, --buildOptions" padded to 20 columns, then "compile
    /// mode (build/rebuild)". A left part longer than 20 characters is not padded, so the
    /// description follows it directly.
    /// </summary>
    public string formatLineOfOption(string param)
    {
        string line = "";
        String shortOption = this.parameters[param].getShort();
        if (shortOption != "")
        {
            line = line + shortOption + ", ";
        }
        line = line + param;
        line = line.PadRight(20) + this.parameters[param].getDesc();
        if (this.parameters[param].getValues().Length > 0)
        {
            line = line + " (" + String.Join("/", this.parameters[param].getValues()) + ")";
        }

        return "\n" + line;
    }

    public String getCommandOptionsHelp(Command command)
    {

        string helpInfo = "\nRequired arguments: ";

        foreach (String param in this.commands[command.getName()].getRequiredParams())
        {
            helpInfo = helpInfo + this.formatLineOfOption(param);
        }
        // Always true for commands built in this class, since every Command carries at least
        // --debug.
        if (this.commands[command.getName()].getOptionalParams().Length > 0)
        {
            helpInfo = helpInfo + "\nOptional arguments: ";

            foreach (String param in this.commands[command.getName()].getOptionalParams())
            {
                helpInfo = helpInfo + this.formatLineOfOption(param);
            }
        }
        return helpInfo;
    }

    /// <summary>
    /// Prints one getCommandHelp block for each registered command, each followed by a blank line.
    /// </summary>
    public void showAvailableCommands()
    {
        Console.Write("Available commands:\n");
        foreach (string commandName in commands.Keys)
        {
            Console.Write(getCommandHelp(commandName) + "\n");
        }
        Console.Write("\n");
    }
}
