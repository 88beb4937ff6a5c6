/*
 * Runs uCLI through UcliTests' helpers to test build and analysis, logic deletion, the PLC
 * download and online check, and a failure in the middle of an action list. Each test edits the
 * shared App text by string replacement, so these tests depend on its exact attribute text. Exit
 * code 0 means every action succeeded, and 255 means one failed.
 */
using System.IO;
using Xunit;

/// <summary>
/// uCLI's build, analysis, logic deletion and PLC actions, and the rule after a failed action.
/// </summary>
public class UcliBuildTests
{
    [Fact]
    public void BuildAndAnalyzePassAndFail()
    {
        string folder = Run.NewFolder();
        // A Warning attribute on Pump1 is reported but does not fail Build or Analyze.
        UcliTests.Write(folder, "app.stu", UcliTests.App.Replace("<FctModule Name='Pump1'>", "<FctModule Name='Pump1' Warning='no description'>"));
        var passing = UcliTests.Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; Build; Analyze");
        Assert.Equal(0, passing.Item1);
        Assert.Contains("[Build]: FctModule Pump1: warning: no description", passing.Item2);
        Assert.Contains("[Analyze]: Section Main: ok", passing.Item2);
        // An Error attribute on section Main makes both Build and Analyze fail with 255.
        UcliTests.Write(folder, "app.stu", UcliTests.App.Replace("<Section Name='Main'>", "<Section Name='Main' Error='Run is not declared'>"));
        foreach (string action in new[] { "Build", "Analyze" })
        {
            var failing = UcliTests.Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; " + action);
            Assert.Equal(255, failing.Item1);
            Assert.Contains("Section Main: error: Run is not declared", failing.Item2);
        }
    }

    [Fact]
    public void DeleteLogicRemovesEveryModule()
    {
        string folder = Run.NewFolder();
        // Adds a second module, Valve1, so the test shows that deletion clears more than one
        // module.
        UcliTests.Write(folder, "app.stu", UcliTests.App.Replace("</FctModules>", "<FctModule Name='Valve1'/></FctModules>"));
        var result = UcliTests.Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; DeleteLogic; Save");
        Assert.Equal(0, result.Item1);
        Assert.Contains("[Info]: Deleting module: Valve1", result.Item2);
        Assert.Contains("<FctModules />", UcliTests.Read(folder, "app.stu"));
        // With no application path and no OpenProject, DeleteLogic fails with 255.
        Assert.Equal(255, UcliTests.Ucli(folder, "actions = DeleteLogic").Item1);
    }

    [Fact]
    public void DownloadThenCheckWithOnline()
    {
        string folder = Run.NewFolder();
        UcliTests.Write(folder, "app.stu", UcliTests.App);
        UcliTests.Write(folder, "net.xml", "<Networks><Network Name='Ethernet_1'/></Networks>");
        // The download writes the PLC state into Plant.plc, the file named by the project's
        // PlcConnectionAddress, in the same folder.
        Assert.Equal(0, UcliTests.Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; DownloadToPLC").Item1);
        Assert.Contains("<Plc State=\"Run\">", UcliTests.Read(folder, "Plant.plc"));
        Assert.Contains("[Info]: Projects are equal.", UcliTests.Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; CheckWithOnline").Item2);
        // Importing a network and saving changes the project, so the next online check reports a
        // difference from the downloaded state.
        UcliTests.Ucli(folder, "applicationPath = app.stu", "networkFilePath = net.xml", "actions = OpenProject; ImportNetwork; Save");
        Assert.Contains("[Warning]: Projects are different.", UcliTests.Ucli(folder, "applicationPath = app.stu", "actions = OpenProject; CheckWithOnline").Item2);
    }

    [Fact]
    public void AfterFailureOnlySaveAndExportsRun()
    {
        string folder = Run.NewFolder();
        UcliTests.Write(folder, "app.stu", UcliTests.App.Replace("<Section Name='Main'>", "<Section Name='Main' Error='broken'>"));
        UcliTests.Write(folder, "net.xml", "<Networks><Network Name='Ethernet_1'/></Networks>");
        // Build fails first, so ImportNetwork is skipped, while Save and ExportProject still run
        // and the exit code stays 255.
        var result = UcliTests.Ucli(folder, "applicationPath = app.stu", "networkFilePath = net.xml", "actions = OpenProject; Build; ImportNetwork; Save; ExportProject");
        Assert.Equal(255, result.Item1);
        Assert.DoesNotContain("Importing network", result.Item2);
        Assert.Contains("[Info]: End SAVE", result.Item2);
        // With no export path configured, the project export is named after the application file
        // plus _exportedProject.xef.
        Assert.True(File.Exists(Path.Combine(folder, "app_exportedProject.xef")));
    }
}
