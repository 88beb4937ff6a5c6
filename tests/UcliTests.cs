/*
 * Runs the uCLI program as a user does. Ucli writes the given lines into config.txt in a fresh
 * folder and starts the tool with -configTxt, while Write and Read handle the project and import
 * files beside it. Tests check the exit code, 0 or 255, and the bracketed log lines, then read the
 * saved .stu file to see what changed. The last two tests call ConfigParser and Config directly
 * for parsing and path resolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// uCLI's project, import and export actions, run as a user runs them, and its config rules.
/// </summary>
public class UcliTests
{
    /// <summary>
    /// Holds one variable, one module in slot 0, the Main and Communication_A sections, the
    /// function module Pump1 and an empty Networks element. Other tests edit it by replacing exact
    /// substrings such as &lt;Section Name='Main'&gt;.
    /// </summary>
    internal const string App = "<Application><Project Name='Plant' PlcConnectionAddress='Plant.plc'><Variables><Variable Name='Start' Type='EBOOL'/></Variables>"
        + "<Configuration><Module Slot='0'/></Configuration><Program><Task Type='MAST'><Section Name='Main'>Run := Start;</Section>"
        + "<Section Name='Communication_A'>Send := Run;</Section></Task></Program><FctModules><FctModule Name='Pump1'><Object Name='Main'/></FctModule>"
        + "</FctModules><Networks/></Project></Application>";

    /// <summary>
    /// Returns the bare file name so callers can pass it on as a relative path.
    /// </summary>
    internal static string Write(string folder, string file, string text)
    {
        File.WriteAllText(Path.Combine(folder, file), text);
        return file;
    }

    /// <summary>
    /// Runs uCLI on a config file with the given lines, in the folder.
    /// </summary>
    internal static Tuple<int, string> Ucli(string folder, params string[] config)
    {
        // Each argument becomes one config line, and config.txt is overwritten on every call.
        Write(folder, "config.txt", String.Join("\n", config));
        return Run.Program(Run.Ucli, folder, "-configTxt:config.txt");
    }

    internal static string Read(string folder, string file)
    {
        return File.ReadAllText(Path.Combine(folder, file));
    }

    [Fact]
    public void UsageAndUnreadableConfig()
    {
        string folder = Run.NewFolder();
        // No arguments prints usage and exits with 255, and an argument without the -configTxt:
        // prefix fails the same way.
        var none = Run.Program(Run.Ucli, folder);
        Assert.Equal(255, none.Item1);
        Assert.Contains("Usage:\n uCLI.exe -configTxt:config.txt", none.Item2);
        Assert.Equal(255, Run.Program(Run.Ucli, folder, "config.txt").Item1);
        var missing = Run.Program(Run.Ucli, folder, "-configTxt:missing.txt");
        Assert.Equal(255, missing.Item1);
        Assert.Contains("[Error]: Config file cannot be read.", missing.Item2);
    }

    [Fact]
    public void OpenProjectThenSave()
    {
        string folder = Run.NewFolder();
        Write(folder, "app.stu", App);
        // actions may be spread over several lines, and they run in the order given.
        var result = Ucli(folder, "applicationPath = app.stu", "actions = OpenProject", "actions = Save");
        Assert.Equal(0, result.Item1);
        Assert.Contains("[Info]: End SAVE", result.Item2);
        // The saved file is indented XML with double quotes, unlike the single-quoted input, and
        // carriage returns are dropped so the check holds with either line ending.
        Assert.Contains("<Application>\n  <Project Name=\"Plant\"", Read(folder, "app.stu").Replace("\r", ""));
    }

    [Fact]
    public void CreateFromBaselines()
    {
        string folder = Run.NewFolder();
        Write(folder, "base.stu", App);
        Write(folder, "base.xef", "<Project Name='FromXef'/>");
        // A .xef baseline is taken as the project itself and a .stu baseline as a whole
        // application; CreateWithExportImport from the same .stu must give a file equal to plain
        // Create.
        Assert.Equal(0, Ucli(folder, "baselinePath = base.xef", "applicationPath = a.stu", "actions = Create; Save").Item1);
        Assert.Contains("<Project Name=\"FromXef\"", Read(folder, "a.stu"));
        Assert.Equal(0, Ucli(folder, "baselinePath = base.stu", "applicationPath = b.stu", "actions = Create; Save").Item1);
        Assert.Contains("<Section Name=\"Main\">Run := Start;</Section>", Read(folder, "b.stu"));
        Assert.Equal(0, Ucli(folder, "baselinePath = base.stu", "applicationPath = c.stu", "actions = CreateWithExportImport; Save").Item1);
        Assert.Equal(Read(folder, "b.stu"), Read(folder, "c.stu"));
        // A .sta baseline is refused with 255 and an error line.
        var sta = Ucli(folder, "baselinePath = base.sta", "applicationPath = d.stu", "actions = Create");
        Assert.Equal(255, sta.Item1);
        Assert.Contains("[Error]: STA format is not supported.", sta.Item2);
    }

    [Fact]
    public void ImportModulesWithTheirStrategies()
    {
        string folder = Run.NewFolder();
        Write(folder, "app.stu", App);
        Write(folder, "first.xml", "<FctModules><FctModule Name='Pump1'><Object Name='First'/></FctModule><FctModule Name='Valve1'/></FctModules>");
        Write(folder, "second.xml", "<FctModules><FctModule Name='Pump1'><Object Name='Second'/></FctModule><FctModule Name='Tank1'/></FctModules>");
        Write(folder, "logic.xml", "<FctModules><FctModule Name='Logic1'/></FctModules>");
        string[] paths = { "applicationPath = app.stu", "firstInstanceFilePath = first.xml", "secondInstanceFilePath = second.xml", "logicFilePath = logic.xml" };
        // Import1st overwrites Pump1 with First and adds Valve1. Import2ndKeepAll then keeps the
        // existing Pump1, skipping Second, but still adds Tank1.
        var keep = Ucli(folder, paths[0], paths[1], paths[2], paths[3], "actions = OpenProject; Import1st; Import2ndKeepAll; Save");
        Assert.Contains("[Import]: FctModule Pump1 overwritten.", keep.Item2);
        Assert.Contains("[Import]: FctModule Pump1 kept, the import was skipped.", keep.Item2);
        string saved = Read(folder, "app.stu");
        Assert.Contains("<Object Name=\"First\" />", saved);
        Assert.DoesNotContain("Second", saved);
        Assert.Contains("FctModule Name=\"Tank1\"", saved);
        // Plain Import2nd overwrites Pump1 with Second, and ImportLogic adds Logic1 from the logic
        // file.
        Assert.Equal(0, Ucli(folder, paths[0], paths[1], paths[2], paths[3], "actions = OpenProject; Import2nd; ImportLogic; Save").Item1);
        saved = Read(folder, "app.stu");
        Assert.Contains("<Object Name=\"Second\" />", saved);
        Assert.Contains("FctModule Name=\"Logic1\"", saved);
    }

    [Fact]
    public void ImportConfigurationCommunicationNetwork()
    {
        string folder = Run.NewFolder();
        Write(folder, "app.stu", App);
        Write(folder, "hw.xml", "<Configuration><Module Slot='3'/></Configuration>");
        Write(folder, "com.xml", "<Sections><Section Name='Communication_B'>Receive := 1;</Section></Sections>");
        Write(folder, "net.xml", "<Networks><Network Name='Ethernet_1'/></Networks>");
        // ImportConfiguration replaces the module in slot 0 with slot 3, ImportCommunication
        // appends Communication_B after Communication_A, and ImportNetwork fills the empty
        // Networks element.
        var result = Ucli(folder, "applicationPath = app.stu", "configurationFilePath = hw.xml", "communicationFilePath = com.xml", "networkFilePath = net.xml",
            "actions = OpenProject; ImportConfiguration; ImportCommunication; ImportNetwork; Save");
        Assert.Equal(0, result.Item1);
        Assert.Contains("[Import]: Section Communication_B imported.", result.Item2);
        string saved = Read(folder, "app.stu");
        // The expected indentation is that of the saved file, where Configuration sits two levels
        // below Application.
        Assert.Contains("<Configuration>\n      <Module Slot=\"3\" />\n    </Configuration>", saved.Replace("\r", ""));
        Assert.Contains("<Section Name=\"Communication_A\">Send := Run;</Section>\n        <Section Name=\"Communication_B\">", saved.Replace("\r", ""));
        Assert.Contains("<Network Name=\"Ethernet_1\" />", saved);
    }

    [Fact]
    public void ExportsBesideTheApplication()
    {
        string folder = Run.NewFolder();
        Write(folder, "app.stu", App);
        // Without their own path settings, the exports go beside the application as app_exported
        // plus the kind, with .xsy, .xst and .xhw extensions; exportProjectPath sends the project
        // export to out.xef instead.
        var result = Ucli(folder, "applicationPath = app.stu", "exportProjectPath = out.xef", "actions = OpenProject; ExportVariables; ExportCommunication; ExportProject; ExportConfiguration");
        Assert.Equal(0, result.Item1);
        Assert.Contains("<Variable Name=\"Start\" Type=\"EBOOL\" />", Read(folder, "app_exportedVariables.xsy"));
        Assert.Contains("<Section Name=\"Communication_A\">Send := Run;</Section>", Read(folder, "app_exportedCommunication.xst"));
        Assert.Contains("<Project Name=\"Plant\"", Read(folder, "out.xef"));
        Assert.Contains("<Module Slot=\"0\" />", Read(folder, "app_exportedConfiguration.xhw"));
        // Without exportProjectPath, the project export goes to app_exportedProject.xef and must
        // match out.xef byte for byte.
        Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; ExportProject");
        Assert.Equal(Read(folder, "out.xef"), Read(folder, "app_exportedProject.xef"));
    }

    [Fact]
    public void ConfigParserRules()
    {
        string file = Path.Combine(Run.NewFolder(), "config.txt");
        // The comment and blank lines are skipped, spaces around keys and values are trimmed, and
        // the actions key matches regardless of case. Empty entries between semicolons are
        // dropped, so exactly three actions remain across both lines.
        File.WriteAllText(file, "# comment = no\n\n applicationPath = a.stu \nactions = OpenProject; ;Build\nACTIONS = Save;");
        Assert.Equal(new object[] { "OpenProject", "Build", "Save" }, uCLI.ConfigParser.Instance.readActionsFromTxtFile(file).ToArray());
        // Only the text between the first and second equals sign is kept as the value, so a.stu =
        // b gives a.stu, and actions lines stay out of the config dictionary.
        File.WriteAllText(file, "# comment = no\n\napplicationPath = a.stu = b\nactions = Save");
        Dictionary<string, string> config = uCLI.ConfigParser.Instance.readConfigFromTxtFile(file);
        Assert.Equal(new[] { "applicationPath" }, config.Keys);
        Assert.Equal("a.stu", config["applicationPath"]);
        // A key given twice makes the whole read return null.
        File.WriteAllText(file, "applicationPath = a.stu\napplicationPath = b.stu");
        Assert.Null(uCLI.ConfigParser.Instance.readConfigFromTxtFile(file));
    }

    [Fact]
    public void ConfigPathRules()
    {
        string absolute = Path.Combine(Path.GetTempPath(), "b.xml");
        // A relative path is combined with the current directory and made full, while an absolute
        // path comes back unchanged.
        uCLI.Config config = new uCLI.Config(new Dictionary<string, string> { { "applicationPath", "sub/a.stu" }, { "networkFilePath", absolute } });
        Assert.Equal(Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), "sub/a.stu")), config.getApplicationPath());
        Assert.Equal(absolute, config.getNetworkFilePath());
        // A path that was never set comes back as an empty string rather than null.
        Assert.Equal("", config.getLogicFilePath());
    }
}
