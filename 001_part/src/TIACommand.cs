/*
 * Wraps each CLI action as a method that opens the project at the given path through a lazily
 * created TIAProject and forwards the work to it. One instance holds at most one project, which
 * later calls reuse. Import, compile, renumber and library methods save the project afterwards;
 * listing and export methods do not, and generateBlocksFromSources saves only when there were no
 * errors. Compile and generate methods return error counts, while exportBlocks and renumerateDBs
 * throw when their directory or file is missing.
 */
using System;
using System.Linq;
using System.IO;
using Siemens.Engineering;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.Library;
using Siemens.Engineering.HW;

public class TIACommand
{

    /// <summary>
    /// Null until the first openProject call; every command method shares it afterwards.
    /// </summary>
    private TIAProject tiaProject;

    public TIACommand()
    {
    }

    /// <summary>
    /// Only the first call creates the project; a later call, even with a different path, just logs
    /// a warning and keeps the project already open.
    /// </summary>
    private void openProject(String projectPath)
    {
        if (this.tiaProject == null)
        {
            this.tiaProject = new TIAProject(projectPath);
        }
        else
        {
            Logger.logWarning("The project is already opened:" + projectPath);
        }
    }

    public void listDevices(String projectPath)
    {
        this.openProject(projectPath);
        this.tiaProject.EnumerateDevicesInProject();
    }

    public void listTags(String projectPath, String deviceName)
    {
        this.openProject(projectPath);
        this.tiaProject.EnumerateAllControllerTags(deviceName);
    }

    public void listSubnets(String projectPath)
    {
        this.openProject(projectPath);
        this.tiaProject.EnumerateSubnets();
    }

    public void exportBlocks(String projectPath, String deviceName, String exportOptions, String exportDirectory, bool overwrite, String namefilter)
    {

        // Checked before the project is opened, so a missing directory fails without loading the
        // project.
        if (!Directory.Exists(exportDirectory))
        {
            throw new Exception("Directory " + exportDirectory + " does not exist.");
        }

        // Matching is case-insensitive. "none", "withdefaults" and "withreadonly" select single
        // settings, and anything else, including the default "all", keeps both flags.
        ExportOptions  opt = ExportOptions.WithDefaults | ExportOptions.WithReadOnly; //all

        if (exportOptions.ToLower() == "none")
        {
            opt = ExportOptions.None;
        } else if (exportOptions.ToLower() == "withdefaults") //withDefaults
        {
            opt = ExportOptions.WithDefaults;
        }
        else if (exportOptions.ToLower() == "withreadonly") //withReadOnly
        {
            opt = ExportOptions.WithReadOnly;
        }

        this.openProject(projectPath);

        this.tiaProject.exportBlocks(deviceName, exportDirectory, opt, overwrite, namefilter);


    }

    public void importBlocks(String projectPath, String deviceName, String importDirectory, String fileFilter="*", bool overwrite = false)
    {
        this.openProject(projectPath);

        // The overwrite flag maps to ImportOptions.Override; otherwise ImportOptions.None is
        // passed.
        this.tiaProject.ImportSystemBlocks(deviceName,
                    importDirectory, fileFilter, overwrite ? ImportOptions.Override : ImportOptions.None);

        this.tiaProject.SaveProject();
        return;
    }

    public int compileSoftware(String projectPath, String stationName, String build, bool details, string namefilter)
    {
        // Only "build", ignoring case, gives an incremental build; any other text, such as
        // "rebuild" or "", gives a full rebuild.
        BuildOptions buildOptions = build.ToLower() == "build" ? BuildOptions.Build : BuildOptions.Rebuild;

        this.openProject(projectPath);

        Siemens.Engineering.HW.ControllerTarget controllerTarget = this.tiaProject.GetControllerTarget(stationName);
        int result = this.tiaProject.CompileControllerSoftware(controllerTarget, buildOptions, namefilter, details);

        // Saves whatever the compile left, even when the returned error count is not zero.
        this.tiaProject.SaveProject();
        return result;
    }

    public int compileHardware(String projectPath, String deviceName, String build, bool details)
    {
        this.openProject(projectPath);

        Siemens.Engineering.HW.ControllerTarget controllerTarget = this.tiaProject.GetControllerTarget(deviceName);

        // Same mapping as compileSoftware: "build" in any case selects Build, and everything else
        // selects Rebuild.
        BuildOptions buildOptions = String.Equals(build, "build", StringComparison.OrdinalIgnoreCase) ? BuildOptions.Build : BuildOptions.Rebuild;

        int result = this.tiaProject.CompileControllerHardware(controllerTarget, buildOptions, details);

        this.tiaProject.SaveProject();
        return result;
    }

    public void exportSCL(string projectPath, string deviceName, String outputdir, String namefilter, bool overwrite)
    {

        this.openProject(projectPath);

        this.tiaProject.GenerateSourceControllerTarget(deviceName, outputdir, namefilter, overwrite);
    }

    
    public void importExternalSources(String projectPath, String deviceName, String inputdir, String filefilter, bool overwrite = false)
    {
        this.openProject(projectPath);
        
        this.tiaProject.ImportSourceControllerTarget(deviceName, inputdir, filefilter, overwrite);
        this.tiaProject.SaveProject();
    }

    public int generateBlocksFromSources(String projectPath, String deviceName, String fileFilter = "*.*", String fileOrder = "")
    {
        this.openProject(projectPath);
        int numberOfGenerationErrors = this.tiaProject.GenerateBlocksFromSourcesAndCompile(deviceName, fileFilter, fileOrder);
        // Blocks are kept only when generation had no errors. The message is pluralised from the
        // count, for example 1 gives "There was 1 generation error" and 3 gives "There were 3
        // generation errors".
        if (0 == numberOfGenerationErrors)
        {
            this.tiaProject.SaveProject();
        } else
        {
            Logger.logInfo("There " + (1 == numberOfGenerationErrors ? "was " : "were ") + numberOfGenerationErrors + " generation error" +
                (1 == numberOfGenerationErrors ? "" : "s") + ". Project won't be saved.");
        }
        return numberOfGenerationErrors;
    }

    public void exportTags(String projectPath, String deviceName, String exportDirectory, String exportOptions, String namefilter, bool overwrite)
    {
        this.openProject(projectPath);

        // The export options text is passed on unchanged, unlike exportBlocks, which maps it to
        // flags here.
        this.tiaProject.ExportControllerTagTables(deviceName, exportDirectory, exportOptions, namefilter, overwrite);
    }

    public void renumerateDBs(String projectPath, String deviceName, String inputFile)
    {
        this.openProject(projectPath);

        Siemens.Engineering.HW.ControllerTarget controllerTarget = this.tiaProject.GetControllerTarget(deviceName);

        // A missing mapping file fails the command.
        if (!File.Exists(inputFile))
        {
            throw new Exception("File " + inputFile + " does not exist!");
        }

        // The file holds entries like "FB_Main:10; DB_Data:20", separated by ';'. Name and number
        // are trimmed, and an entry without ':' is skipped.
        String text = File.ReadAllText(inputFile);
        String tempFile = Path.GetTempFileName();
        String blockName = "";
        int blockNumber;

        foreach ( String line in text.Split(';'))
        {
            if (line.Contains(":"))
            {
                blockName = line.Split(':')[0].Trim();
                // If the number does not parse, TryParse leaves blockNumber at 0, which is then
                // passed on.
                Int32.TryParse(line.Split(':')[1].Trim(), out blockNumber);
                // A failure on one block is logged and the loop moves on to the next entry, so the
                // other blocks are still renumbered.
                try
                {
                    this.tiaProject.renumberDB(controllerTarget, blockName, blockNumber, tempFile);
                }
                catch (Exception ex)
                {
                    Logger.logError(ex.Message);
                }
            }
        }
        // One temporary file serves every renumberDB call and is removed once all entries are
        // processed.
        File.Delete(tempFile);

        this.tiaProject.SaveProject();

    }

    public void importTags(string projectPath, string deviceName, string inputDir, string fileFilter, bool overwrite)
    {

        this.openProject(projectPath);

        this.tiaProject.ImportTagTable(deviceName, inputDir, overwrite ? ImportOptions.Override : ImportOptions.None, 
            fileFilter);

        this.tiaProject.SaveProject();
    }

    public void checkLibrary(String projectPath, String libraryPath)
    {
        this.openProject(projectPath);

        GlobalLibrary globalLibrary = this.tiaProject.OpenGlobalLibrary(libraryPath);
        this.tiaProject.copyFromGlobalLibraryToProject(globalLibrary);
        // The global library is closed before the project is saved.
        globalLibrary.Close();

        this.tiaProject.SaveProject();
    }

    public void test(string projectPath)
    {

        this.openProject(projectPath);

        GlobalLibrary gl = this.tiaProject.OpenGlobalLibrary(@"C:\TIA\TIABaseline6.7\TIABaseline6.7.al13");

        ProjectLibrary projl = this.tiaProject.OpenProjectLibrary();
        var pgr = projl.MasterCopyFolder.Folders.Find("External source files");
        var ggr = gl.MasterCopyFolder.Folders.Find("External source files");


        Siemens.Engineering.HW.ControllerTarget controllerTarget = this.tiaProject.GetControllerTarget("PLC_1");

        var sourceFolderCont = controllerTarget.ExternalSourceFolder;

        var exSources = sourceFolderCont.ExternalSources;

        gl.Close();
    }

}
