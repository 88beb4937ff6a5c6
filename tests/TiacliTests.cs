/*
 * Drives the tiacli command line end to end. Each test writes a small XML project into a fresh
 * folder with Project, runs the tool through Tia, and checks the exit code and the printed text.
 * Zero means success, and one means a usage error or a failure. Blocks is the shared block tree
 * for the compile tests, and one test rewrites its warning into errors. The last three tests call
 * OptionParser and TIAProject directly to pin down defaults, name matching and how the logger
 * level filters compiler messages; that test restores the global level afterwards.
 */
using System;
using System.IO;
using Xunit;

/// <summary>
/// tiacli's listing and compile commands, run as a user runs them, and the rules they rest on.
/// </summary>
public class TiacliTests
{
    /// <summary>
    /// Main sits at the root and Motor inside the Motors folder, so a filtered compile can tell
    /// them apart. Motor carries one warning, which the failing compile test swaps for two errors
    /// by plain text replacement, so the text Warnings='1' must stay exactly as written.
    /// </summary>
    internal const string Blocks = "<Blocks><Block Name='Main' Type='OB' Language='LAD'><Number>1</Number></Block>"
        + "<BlockFolder Name='Motors'><Block Name='Motor' Type='FB' Language='SCL'><Number>2</Number>"
        + "<Message Description='Tag not used' Warnings='1'/></Block></BlockFolder></Blocks>";

    /// <summary>
    /// Writes a project with the station Station_1, whose controller PLC_1 holds the given content.
    /// </summary>
    internal static string Project(string folder, string controller, string rest = "", string file = "p.xml")
    {
        // Every call writes the same file name unless another is given, so calling Project twice
        // in one folder, as the compile tests do, replaces the earlier project instead of adding a
        // second one.
        File.WriteAllText(Path.Combine(folder, file), "<Project><Device Name='Station_1' TypeName='S7-1500 station'>"
            + "<ControllerTarget Name='PLC_1' TypeName='CPU 1516'>" + controller + "</ControllerTarget></Device>" + rest + "</Project>");
        // Returns the bare file name, which the tests pass as the -p value while the tool runs in
        // the same folder.
        return file;
    }

    /// <summary>
    /// The tests read Item1 as the exit code and Item2 as the printed output.
    /// </summary>
    internal static Tuple<int, string> Tia(string folder, params string[] args)
    {
        return Run.Program(Run.Tiacli, folder, args);
    }

    [Fact]
    public void UsageForNoOrUnknownCommand()
    {
        // An empty argument list and an unknown command name must both fall back to the general
        // usage text with exit code 1.
        foreach (string[] args in new[] { new string[0], new[] { "listEverything" } })
        {
            var result = Tia(Run.NewFolder(), args);
            Assert.Equal(1, result.Item1);
            Assert.Contains("Usage: tiacli <command>", result.Item2);
            // Checking a command line as well as the heading shows that the command list is
            // printed, not only the header.
            Assert.Contains("renumberDBs --project --station --input", result.Item2);
        }
    }

    [Fact]
    public void HelpOfCommand()
    {
        // -h prints the help of that one command and exits with 0.
        var result = Tia(Run.NewFolder(), "listTags", "-h");
        Assert.Equal(0, result.Item1);
        Assert.Contains("Command: listTags", result.Item2);
        Assert.Contains("-s, --station       station name", result.Item2);
        // Without the required -s option, listTags prints the same command help but exits with 1,
        // so the help text serves as both answer and error report.
        var missing = Tia(Run.NewFolder(), "listTags", "-p", "p.xml");
        Assert.Equal(1, missing.Item1);
        Assert.Contains("Command: listTags", missing.Item2);
    }

    [Fact]
    public void ListDevicesOfRootAndFolders()
    {
        string folder = Run.NewFolder();
        // The controller's items nest two deep and HMI_1 sits two folders down, to exercise
        // indentation per level and the folder heading.
        var result = Tia(folder, "listDevices", "-p", Project(folder, "<DeviceItem Name='PN_1' TypeName='PROFINET'><DeviceItem Name='Port_1' TypeName='Port'/></DeviceItem>",
            "<DeviceFolder Name='Panels'><DeviceFolder Name='Line 1'><Device Name='HMI_1' TypeName='TP700'><HmiTarget Name='HMI_RT_1' TypeName='RT'/></Device></DeviceFolder></DeviceFolder>"));
        Assert.Equal(0, result.Item1);
        // Items under the station gain two dashes per nesting level: PLC_1 has one, PN_1 three and
        // Port_1 five; each bracket shows the type name followed by a slash.
        Assert.Contains("+Device Station_1 [S7-1500 station/]\n|-DeviceItem: PLC_1 [CPU 1516/]\n|---DeviceItem: PN_1 [PROFINET/]\n|-----DeviceItem: Port_1 [Port/]", result.Item2);
        Assert.Contains("Devices in the folder: Line 1", result.Item2);
        Assert.Contains("+Device HMI_1 [TP700/]\n|--DeviceItem: HMI_RT_1 [RT/]", result.Item2);
        // A missing project file must fail with 1 and a handled message, not an unhandled
        // exception trace.
        var missing = Tia(folder, "listDevices", "-p", "missing.xml");
        Assert.Equal(1, missing.Item1);
        Assert.DoesNotContain("Unhandled", missing.Item2);
    }

    [Fact]
    public void ListSubnetsWithTheirDevices()
    {
        string folder = Run.NewFolder();
        // Station_1 and PLC_2 each have a node on PN/IE_1, while Alone has none, so only devices
        // attached to the subnet may be listed.
        var result = Tia(folder, "listSubnets", "-p", Project(folder, "<DeviceItem Name='PN_1'><Node Subnet='PN/IE_1'/></DeviceItem>",
            "<Device Name='PLC_2'><DeviceItem Name='PN_1'><Node Subnet='PN/IE_1'/></DeviceItem></Device><Device Name='Alone'/><Subnet Name='PN/IE_1'/>"));
        Assert.Equal(0, result.Item1);
        // PLC_2 has no TypeName, which prints as brackets holding only the slash.
        Assert.Contains("Subnet: PN/IE_1\n+-Device Station_1 [S7-1500 station/]\n+-Device PLC_2 [/]", result.Item2);
        Assert.DoesNotContain("Alone", result.Item2);
    }

    [Fact]
    public void ListTagsOfStationAndUnknownStation()
    {
        string folder = Run.NewFolder();
        // Default is a root table, Motors sits two folders deep under Conveyor and Belt, and M1
        // has no comment.
        string project = Project(folder, "<Tags><TagTable Name='Default'><Tag Name='Start' DataType='Bool' Address='%I0.0' Comment='go'/></TagTable>"
            + "<TagFolder Name='Conveyor'><TagFolder Name='Belt'><TagTable Name='Motors'><Tag Name='M1' DataType='Bool' Address='%Q0.0'/></TagTable></TagFolder></TagFolder></Tags>");
        var result = Tia(folder, "listTags", "-p", project, "-s", "PLC_1");
        Assert.Equal(0, result.Item1);
        Assert.Contains("]Table:Default", result.Item2);
        // A tag line is the name, a tab, the type with the address in parentheses, then two
        // backslashes and the comment; the C# literal doubles each backslash.
        Assert.Contains("]Start\tBool(%I0.0) \\\\go", result.Item2);
        Assert.Contains("]Tag tables in folder Belt", result.Item2);
        // The tag in the folder's table is indented by four spaces and keeps the two backslashes
        // even without a comment.
        Assert.Contains("]    M1\tBool(%Q0.0) \\\\", result.Item2);
        // A station name that is not in the project exits with 1.
        Assert.Equal(1, Tia(folder, "listTags", "-p", project, "-s", "PLC_9").Item1);
    }

    [Fact]
    public void CompileSoftwareWholeFilteredAndFailing()
    {
        string folder = Run.NewFolder();
        string project = Project(folder, Blocks);
        // --details adds per-message lines, such as the Tag not used warning, to the summary
        // result.
        var whole = Tia(folder, "compileSoftware", "-p", project, "-s", "PLC_1", "--details");
        Assert.Equal(0, whole.Item1);
        Assert.Contains("Result: Warning, 1 warnings, 0 errors", whole.Item2);
        Assert.Contains(" Warning (1 warnings, 0 errors): Tag not used", whole.Item2);
        // Mot* matches Motor only, and SCL2 is the block's language followed by its number.
        var filtered = Tia(folder, "compileSoftware", "-p", project, "-s", "PLC_1", "-f", "Mot*");
        Assert.Contains("Compile block Motor (SCL2)", filtered.Item2);
        Assert.DoesNotContain("Compile block Main", filtered.Item2);
        // Rewrites p.xml so that Motor reports two errors; a rebuild then fails with exit code 1
        // and the error count.
        project = Project(folder, Blocks.Replace("Warnings='1'", "Errors='2'"));
        var failing = Tia(folder, "compileSoftware", "-p", project, "-s", "PLC_1", "-b", "rebuild");
        Assert.Equal(1, failing.Item1);
        Assert.Contains("compileSoftware failed: 2 errors.", failing.Item2);
    }

    [Fact]
    public void CompileHardwarePassesAndFails()
    {
        string folder = Run.NewFolder();
        // A device item with no message compiles as Success with exit code 0.
        var passing = Tia(folder, "compileHardware", "-p", Project(folder, "<DeviceItem Name='PN_1'/>"), "-s", "PLC_1");
        Assert.Equal(0, passing.Item1);
        Assert.Contains("Result: Success, 0 warnings, 0 errors", passing.Item2);
        // One error message on PN_1 turns the result into Error and the exit code into 1, and
        // --details prints that item's line.
        var failing = Tia(folder, "compileHardware", "-p", Project(folder, "<DeviceItem Name='PN_1'><Message Description='No IP address' Errors='1'/></DeviceItem>"), "-s", "PLC_1", "--details");
        Assert.Equal(1, failing.Item1);
        Assert.Contains("PN_1: Error (0 warnings, 1 errors): Hardware of PN_1 compiled.", failing.Item2);
        Assert.Contains("Compilation of hardware failed: 1 errors.", failing.Item2);
    }

    [Fact]
    public void OptionParserRules()
    {
        // listTags lacks its required -s, so validation fails.
        Assert.False(new OptionParser(new[] { "listTags", "-p", "p.xml" }).paramsValid());
        OptionParser compile = new OptionParser(new[] { "compileSoftware", "-p", "p.xml", "-s", "PLC_1" });
        Assert.True(compile.paramsValid());
        // Options of compileSoftware that are not given take defaults: build for --buildOptions
        // and * for --filter.
        Assert.Equal("build", compile.getParam("--buildOptions"));
        Assert.Equal("*", compile.getParam("--filter"));
        // paramSet is false for an option that was not given and that listDevices does not use.
        Assert.False(new OptionParser(new[] { "listDevices", "-p", "p.xml" }).paramSet("--filter"));
        // An option the command does not know fails validation.
        Assert.False(new OptionParser(new[] { "listDevices", "-p", "p.xml", "--bogus" }).paramsValid());
        // A value beginning with a dash fails validation even when it follows -p.
        Assert.False(new OptionParser(new[] { "listDevices", "-p", "-1.xml" }).paramsValid());
    }

    [Fact]
    public void IsMatchRules()
    {
        string folder = Run.NewFolder();
        // The project has an empty controller and is built only to reach isMatch.
        TIAProject project = new TIAProject(Path.Combine(folder, Project(folder, "")));
        // Matching ignores case and | separates alternatives, each of which must match the whole
        // name, so OB_Main fails because Main matches only its end.
        Assert.True(project.isMatch("fb_motor", "FB_*|Main"));
        Assert.True(project.isMatch("MAIN", "FB_*|Main"));
        Assert.False(project.isMatch("OB_Main", "FB_*|Main"));
        // ? stands for exactly one character, so DB?? takes DB12 but not DB123, and a dot is
        // literal rather than any character.
        Assert.True(project.isMatch("DB12", "DB??"));
        Assert.False(project.isMatch("DB123", "DB??"));
        Assert.False(project.isMatch("AxB", "A.B"));
    }

    [Fact]
    public void CompilerMessagesShownAtEachLevel()
    {
        string folder = Run.NewFolder();
        // Main holds one error, one warning and one message that has neither count.
        TIAProject project = new TIAProject(Path.Combine(folder, Project(folder, "<Blocks><Block Name='Main' Type='OB'><Number>1</Number>"
            + "<Message Description='broken' Errors='1'/><Message Description='unused' Warnings='1'/><Message Description='note'/></Block></Blocks>")));
        var messages = project.GetControllerTarget("PLC_1").Compile(Siemens.Engineering.Compiler.CompilerOptions.Software, Siemens.Engineering.Compiler.BuildOptions.Build).Messages;
        // The logger level is global, so it is saved here and restored in finally, even when an
        // assertion fails.
        int level = Logger.getLevel();
        try
        {
            // At the error level only the error shows; the warning level adds the warning, and the
            // debug level adds the plain note.
            Logger.setLevel(Logger.levelError);
            string quiet = project.RecursivelyWriteMessages(messages);
            Logger.setLevel(Logger.levelWarning);
            string normal = project.RecursivelyWriteMessages(messages);
            Logger.setLevel(Logger.levelDebug);
            string verbose = project.RecursivelyWriteMessages(messages);
            Assert.Contains(" broken", quiet);
            Assert.DoesNotContain("unused", quiet);
            Assert.Contains(" unused", normal);
            Assert.DoesNotContain("note", normal);
            Assert.Contains(" note", verbose);
        }
        finally
        {
            Logger.setLevel(level);
        }
    }
}
