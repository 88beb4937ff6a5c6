using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// tiacli's export, import, source and renumbering commands, run as a user runs them.
/// </summary>
public class TiacliExchangeTests
{
    private static string Read(string folder, string file)
    {
        return File.ReadAllText(Path.Combine(folder, file));
    }

    private static void Write(string folder, string file, string text)
    {
        // The parent folder is created first, so Write(folder, "out/Main.xml", …) makes folder/out
        // before writing; writing straight into a folder that does not exist would fail.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
        File.WriteAllText(Path.Combine(folder, file), text);
    }

    [Fact]
    public void ExportBlocksKeepsOrOverwritesFiles()
    {
        string folder = Run.NewFolder();
        string project = TiacliTests.Project(folder, TiacliTests.Blocks);
        // A stale Main.xml is planted so the first export, which has no --overwrite, can be seen
        // to leave it as "old" while still writing Motor.xml with number 2.
        Write(folder, "out/Main.xml", "old");
        Assert.Equal(0, TiacliTests.Tia(folder, "exportBlocks", "-p", project, "-s", "PLC_1", "-o", "out").Item1);
        Assert.Equal("old", Read(folder, "out/Main.xml"));
        Assert.Contains("<Number>2</Number>", Read(folder, "out/Motor.xml"));
        // -f Main limits this run to Main, and --overwrite lets it replace the planted file with
        // the export holding number 1.
        TiacliTests.Tia(folder, "exportBlocks", "-p", project, "-s", "PLC_1", "-o", "out", "--overwrite", "-f", "Main");
        Assert.Contains("<Number>1</Number>", Read(folder, "out/Main.xml"));
        // An output folder that does not exist gives 1 rather than being created.
        Assert.Equal(1, TiacliTests.Tia(folder, "exportBlocks", "-p", project, "-s", "PLC_1", "-o", "missing").Item1);
    }

    [Fact]
    public void ImportBlocksIntoAnotherProjectAndBack()
    {
        string folder = Run.NewFolder();
        string source = TiacliTests.Project(folder, TiacliTests.Blocks);
        TiacliTests.Tia(folder, "exportBlocks", "-p", source, "-s", "PLC_1", "-o", folder, "-f", "Motor");
        // The target project starts with an empty Blocks element, so importing Motor into it
        // cannot collide with an existing block.
        string target = TiacliTests.Project(folder, "<Blocks/>", "", "target.xml");
        // -f takes patterns joined by '|'. Motor.xml and M*.xml both match the one exported file,
        // and the import still gives 0.
        Assert.Equal(0, TiacliTests.Tia(folder, "importBlocks", "-p", target, "-s", "PLC_1", "-i", folder, "-f", "Motor.xml|M*.xml").Item1);
        // The number is changed from 2 to 5 so that compile output can show which copy of Motor
        // each project ends up with.
        File.WriteAllText(Path.Combine(folder, "Motor.xml"), Read(folder, "Motor.xml").Replace("<Number>2</Number>", "<Number>5</Number>"));
        // The source project still holds Motor, so importing it without --overwrite gives 1; with
        // --overwrite the same import gives 0.
        Assert.Equal(1, TiacliTests.Tia(folder, "importBlocks", "-p", source, "-s", "PLC_1", "-i", folder, "-f", "Motor.xml").Item1);
        Assert.Equal(0, TiacliTests.Tia(folder, "importBlocks", "-p", source, "-s", "PLC_1", "-i", folder, "-f", "Motor.xml", "--overwrite").Item1);
        // Compile output shows language and number. The target keeps the exported number 2, while
        // the source now carries the edited 5.
        Assert.Contains("Compile block Motor (SCL2)", TiacliTests.Tia(folder, "compileSoftware", "-p", target, "-s", "PLC_1", "-f", "Motor").Item2);
        Assert.Contains("Compile block Motor (SCL5)", TiacliTests.Tia(folder, "compileSoftware", "-p", source, "-s", "PLC_1", "-f", "Motor").Item2);
    }

    [Fact]
    public void ExportSclSkipsProtectedBlocks()
    {
        string folder = Run.NewFolder();
        // Two blocks are added: a DB with its own text, and a know-how protected FC with no text.
        // Together they cover the DB file name, the stored text and the protected case.
        string project = TiacliTests.Project(folder, TiacliTests.Blocks.Replace("</Blocks>", "<Block Name='Data' Type='DB' Language='DB'><Number>3</Number>"
            + "<Text>DATA_BLOCK \"Data\" BEGIN END_DATA_BLOCK</Text></Block><Block Name='Secret' Type='FC' Language='SCL' KnowHowProtected='true'><Number>4</Number></Block></Blocks>"));
        // The output folder is made beforehand, since exportBlocks shows that a missing output
        // folder gives 1.
        Directory.CreateDirectory(Path.Combine(folder, "scl"));
        var result = TiacliTests.Tia(folder, "exportSCL", "-p", project, "-s", "PLC_1", "-o", "scl");
        Assert.Equal(0, result.Item1);
        // Only two files appear: the DB gets a .DB name and Motor a .SCL name. Secret gets no
        // file, yet the command still gives 0.
        Assert.Equal(new[] { "Data.DB", "Motor.SCL" }, Directory.GetFiles(Path.Combine(folder, "scl")).Select(Path.GetFileName).OrderBy(f => f));
        // The stored text is written as it is, with a single trailing newline added by
        // GenerateSourceFromBlocks.
        Assert.Equal("DATA_BLOCK \"Data\" BEGIN END_DATA_BLOCK\n", Read(folder, "scl/Data.DB"));
        // Motor has no stored text here, so its file holds the empty declaration that SourceText
        // builds from the FUNCTION_BLOCK keyword.
        Assert.Contains("FUNCTION_BLOCK \"Motor\"\nBEGIN\nEND_FUNCTION_BLOCK", Read(folder, "scl/Motor.SCL"));
        // The protected block is reported with its language and number, SCL4, instead of stopping
        // the export.
        Assert.Contains("Block: Secret(SCL4) is know-how protected.", result.Item2);
    }

    [Fact]
    public void ImportSourcesKeepsOrOverwrites()
    {
        string folder = Run.NewFolder();
        string project = TiacliTests.Project(folder, "");
        // The source is named after the file, Add.scl, not after the function it declares.
        Write(folder, "src/Add.scl", "FUNCTION \"Add\" : Int\nEND_FUNCTION");
        Assert.Equal(0, TiacliTests.Tia(folder, "importSources", "-p", project, "-s", "PLC_1", "-i", "src").Item1);
        Assert.Contains("<Source Name=\"Add.scl\">FUNCTION \"Add\"", Read(folder, project));
        // The file now declares Sum. The import without --overwrite, even with -f *.scl matching
        // it, keeps the old text.
        Write(folder, "src/Add.scl", "FUNCTION \"Sum\" : Int\nEND_FUNCTION");
        TiacliTests.Tia(folder, "importSources", "-p", project, "-s", "PLC_1", "-i", "src", "-f", "*.scl");
        Assert.Contains("FUNCTION \"Add\"", Read(folder, project));
        // With --overwrite the stored source takes the new text but keeps the name Add.scl.
        TiacliTests.Tia(folder, "importSources", "-p", project, "-s", "PLC_1", "-i", "src", "--overwrite");
        Assert.Contains("<Source Name=\"Add.scl\">FUNCTION \"Sum\"", Read(folder, project));
    }

    [Fact]
    public void GenerateBlocksInOrderOfFile()
    {
        string folder = Run.NewFolder();
        // a.scl declares two things, an FB and a TYPE. c.scl is present only to show that the -f
        // filter drops it.
        string project = TiacliTests.Project(folder, "<Sources><Source Name='a.scl'>FUNCTION_BLOCK \"A\"\nEND_FUNCTION_BLOCK\nTYPE \"T\"\nEND_TYPE</Source>"
            + "<Source Name='b.db'>DATA_BLOCK \"B\"\nEND_DATA_BLOCK</Source><Source Name='c.scl'>FUNCTION \"C\" : Void\nEND_FUNCTION</Source></Sources>");
        // The order file has a // comment line and a (* *) comment, with entries ended by ';' or a
        // line break. It lists b.db before a.scl, the reverse of the -f order.
        Write(folder, "order.txt", "// generation order\n(* data first *) b.db;\nc.scl;\na.scl\n");
        var result = TiacliTests.Tia(folder, "generateBlocks", "-p", project, "-s", "PLC_1", "-f", "a.scl|b.db", "-i", "order.txt", "-d", "4");
        Assert.Equal(0, result.Item1);
        // Generation follows order.txt, so b.db is printed before a.scl. c.scl is listed there but
        // excluded by -f, so it never appears.
        Assert.True(result.Item2.IndexOf("source file: b.db") < result.Item2.IndexOf("source file: a.scl"));
        Assert.DoesNotContain("c.scl", result.Item2);
        string saved = Read(folder, project);
        // FUNCTION_BLOCK gives an SCL FB, DATA_BLOCK a DB in language DB, and TYPE a Type element
        // rather than a block.
        Assert.Contains("<Block Name=\"A\" Type=\"FB\" Language=\"SCL\"", saved);
        Assert.Contains("<Block Name=\"B\" Type=\"DB\" Language=\"DB\"", saved);
        Assert.Contains("<Type Name=\"T\">", saved);
        Assert.DoesNotContain("Block Name=\"C\"", saved);
    }

    [Fact]
    public void GenerateBlocksFailsOnBrokenSource()
    {
        string folder = Run.NewFolder();
        // b.scl opens FUNCTION_BLOCK "B" but never closes it with END_FUNCTION_BLOCK, so
        // generating from it throws.
        string project = TiacliTests.Project(folder, "<Sources><Source Name='a.scl'>FUNCTION_BLOCK \"A\"\nEND_FUNCTION_BLOCK</Source><Source Name='b.scl'>FUNCTION_BLOCK \"B\"\nBEGIN</Source></Sources>");
        string before = Read(folder, project);
        var result = TiacliTests.Tia(folder, "generateBlocks", "-p", project, "-s", "PLC_1");
        Assert.Equal(1, result.Item1);
        Assert.Contains("Generation of blocks failed.", result.Item2);
        // The project file text is unchanged, even though a.scl alone is well formed. A failed
        // generation therefore leaves the saved project as it was.
        Assert.Equal(before, Read(folder, project));
    }

    [Fact]
    public void ImportTagsOnlyWithOverwrite()
    {
        string folder = Run.NewFolder();
        string project = TiacliTests.Project(folder, "<Tags><TagTable Name='Motors'><Tag Name='M1'/></TagTable></Tags>");
        // Motors already exists in the project, while Valves is new; this decides the outcome
        // without --overwrite.
        Write(folder, "tags/Motors.xml", "<Document><TagTable Name='Motors'><Tag Name='M2' DataType='Int' Address='%MW2'/></TagTable></Document>");
        Write(folder, "tags/Valves.xml", "<Document><TagTable Name='Valves'><Tag Name='V1' DataType='Bool' Address='%Q1.0'/></TagTable></Document>");
        // The clash on Motors makes the import without --overwrite give 1.
        Assert.Equal(1, TiacliTests.Tia(folder, "importTags", "-p", project, "-s", "PLC_1", "-i", "tags").Item1);
        Assert.Equal(0, TiacliTests.Tia(folder, "importTags", "-p", project, "-s", "PLC_1", "-i", "tags", "--overwrite").Item1);
        // listTags prints each tag as "]name", a tab, then "type(address)". M1 is gone because the
        // whole Motors table was replaced, not merged.
        string tags = TiacliTests.Tia(folder, "listTags", "-p", project, "-s", "PLC_1").Item2;
        Assert.Contains("]M2\tInt(%MW2)", tags);
        Assert.Contains("]V1\tBool(%Q1.0)", tags);
        Assert.DoesNotContain("M1", tags);
    }

    [Fact]
    public void ExportTagsOfMatchingTables()
    {
        string folder = Run.NewFolder();
        // Motors sits inside the Conveyor tag folder and Default at the top. A match inside a user
        // folder must therefore still be found.
        string project = TiacliTests.Project(folder, "<Tags><TagTable Name='Default'/><TagFolder Name='Conveyor'>"
            + "<TagTable Name='Motors'><Tag Name='M1' DataType='Bool' Address='%Q0.0'/></TagTable></TagFolder></Tags>");
        Directory.CreateDirectory(Path.Combine(folder, "out"));
        // Mot* matches Motors only, so Default gets no file.
        Assert.Equal(0, TiacliTests.Tia(folder, "exportTags", "-p", project, "-s", "PLC_1", "-o", "out", "-f", "Mot*").Item1);
        Assert.Equal(new[] { "Motors.xml" }, Directory.GetFiles(Path.Combine(folder, "out")).Select(Path.GetFileName));
        Assert.Contains("<Tag Name=\"M1\" DataType=\"Bool\" Address=\"%Q0.0\" />", Read(folder, "out/Motors.xml"));
    }

    [Fact]
    public void RenumberDbsFromMappingFile()
    {
        string folder = Run.NewFolder();
        string project = TiacliTests.Project(folder, TiacliTests.Blocks);
        // Entries are "name: number" separated by ';', with spaces around the name or number
        // allowed ("Main :7"). "no colon" has no ':' and does not make the command fail.
        Write(folder, "map.txt", "Motor: 42;\n Main :7;Nope:3;no colon");
        var result = TiacliTests.Tia(folder, "renumberDBs", "-p", project, "-s", "PLC_1", "-i", "map.txt");
        Assert.Equal(0, result.Item1);
        // A name with no block is reported, but the run still gives 0.
        Assert.Contains("Block: Nope does not exist.", result.Item2);
        // Compiling everything matching M* shows the new numbers: Motor as SCL42 and Main as LAD7.
        string compiled = TiacliTests.Tia(folder, "compileSoftware", "-p", project, "-s", "PLC_1", "-f", "M*").Item2;
        Assert.Contains("Compile block Motor (SCL42)", compiled);
        Assert.Contains("Compile block Main (LAD7)", compiled);
        // A mapping file that does not exist gives 1.
        Assert.Equal(1, TiacliTests.Tia(folder, "renumberDBs", "-p", project, "-s", "PLC_1", "-i", "missing.txt").Item1);
    }

    [Fact]
    public void CheckLibraryCopiesMasterCopies()
    {
        string folder = Run.NewFolder();
        // The project library already holds Valve with the text "old", so the library's Valve must
        // replace it.
        string project = TiacliTests.Project(folder, "", "<ProjectLibrary><MasterCopyFolder><MasterCopy Name='Valve'>old</MasterCopy></MasterCopyFolder></ProjectLibrary>");
        Write(folder, "lib.xml", "<Library><MasterCopyFolder><MasterCopy Name='Valve'>new</MasterCopy>"
            + "<MasterCopyFolder Name='Sources'><MasterCopy Name='Pump.scl'>pump</MasterCopy></MasterCopyFolder></MasterCopyFolder></Library>");
        var result = TiacliTests.Tia(folder, "checkLibrary", "-p", project, "-i", "lib.xml");
        Assert.Equal(0, result.Item1);
        Assert.Contains("Master copy Pump.scl copied to the project library.", result.Item2);
        string saved = Read(folder, project);
        // The existing master copy takes the library's text, and no "old" text is left.
        Assert.Contains("<MasterCopy Name=\"Valve\">new</MasterCopy>", saved);
        Assert.DoesNotContain(">old<", saved);
        // The nested Sources folder is copied with its master copy inside. The match includes the
        // newline and eight spaces of indentation with which the project file is saved.
        Assert.Contains("<MasterCopyFolder Name=\"Sources\">\n        <MasterCopy Name=\"Pump.scl\">pump</MasterCopy>", saved);
        // A library file that does not exist gives 1.
        Assert.Equal(1, TiacliTests.Tia(folder, "checkLibrary", "-p", project, "-i", "missing.xml").Item1);
    }
}
