// Stand-in for Unity Pro's COM broker and server (UnityProBroker, UnityProServer), which are not on
// these machines. It implements only the members that uCLI calls, as plain .NET objects over a
// plain XML format of its own. An application file (standing for .stu) is
//
//   <Application>
//     <Project Name="..." PlcConnectionAddress="plc file">
//       <Variables><Variable Name Type Address/></Variables>
//       <Configuration> the hardware configuration </Configuration>
//       <Program><Task Type="MAST"><Section Name>logic</Section></Task></Program>
//       <FctModules><FctModule Name><Object Name/></FctModule></FctModules>
//       <Networks><Network Name/></Networks>
//     </Project>
//   </Application>
//
// A project export (.xef) is the <Project> element alone; the other exports write the element
// they export, and imports read such elements from a file, wherever they stand in it.
// Build and Analyze fail on a section or module with an Error="..." attribute and report a
// Warning="..." one. The PLC is a file named by PlcConnectionAddress (relative to the current
// folder): it keeps the downloaded project and the run state, <Plc State="Run"><Project/></Plc>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityProServer;

namespace UnityProBroker
{
    public class PServerBroker
    {
        public IApplication OpenApplication(string path)
        {
            return new Application(XDocument.Load(path).Root.Element("Project"));
        }

        public IApplication NewApplication()
        {
            return new Application(null);
        }
    }

    class Application : IApplication
    {
        private Project project;
        internal readonly ServerOutput Output = new ServerOutput();

        /// <summary>
        /// The file of the PLC that TargetConnectionOpen connected to, or null.
        /// </summary>
        internal string PlcFile;

        public Application(XElement project)
        {
            this.project = project == null ? null : new Project(this, project);
        }

        public IProject this[int lWriteAccessToken]
        {
            get
            {
                if (project == null)
                {
                    throw new InvalidOperationException("The application holds no project.");
                }
                return project;
            }
        }

        public void ImportProject(string sourceFilename)
        {
            project = new Project(this, XDocument.Load(sourceFilename).Root.DescendantsAndSelf("Project").First());
        }

        public void ProjectClose()
        {
            project = null;
        }

        public string PlcConnectionAddress
        {
            get { return (string)((Project)this[1]).Element.Attribute("PlcConnectionAddress") ?? ""; }
        }

        public void TargetConnectionOpen(epsrTargetConnection target, string BstrNameReservation, epsrConnectionMode ConnectionMode, IProject pProject)
        {
            if (PlcConnectionAddress == "")
            {
                throw new InvalidOperationException("The project has no PLC address.");
            }
            PlcFile = Path.GetFullPath(PlcConnectionAddress);
        }

        public int IsTargetConnectedEqual
        {
            get
            {
                XElement downloaded = Plc().Element("Project");
                return downloaded != null && XNode.DeepEquals(downloaded, project.Element) ? 1 : 0;
            }
        }

        public void TargetSendCommand(epsrPlcCommand newPlcCommand, IProject pProject)
        {
            XElement plc = Plc();
            plc.SetAttributeValue("State", newPlcCommand.ToString().Replace("psrPlcCommand", ""));
            plc.Save(PlcFile);
        }

        public OutputWindow OutputWindow
        {
            get { return Output; }
        }

        /// <summary>
        /// What the connected PLC holds; a PLC that was never written to is empty and stopped.
        /// </summary>
        internal XElement Plc()
        {
            if (PlcFile == null)
            {
                throw new InvalidOperationException("No PLC is connected.");
            }
            return File.Exists(PlcFile) ? XDocument.Load(PlcFile).Root : new XElement("Plc", new XAttribute("State", "Stop"));
        }
    }

    class ServerOutput : UnityProServer.OutputWindow
    {
        private readonly Dictionary<string, List<string>> tabs = new Dictionary<string, List<string>>();

        public string[] GetContentsAsString(string tab)
        {
            return tabs.ContainsKey(tab) && tabs[tab].Count > 0 ? tabs[tab].ToArray() : null;
        }

        internal List<string> Clear(string tab)
        {
            tabs[tab] = new List<string>();
            return tabs[tab];
        }
    }

    /// <summary>
    /// Base of the server objects: each is a view on one element of the project.
    /// </summary>
    abstract class ServerObject
    {
        internal readonly Application Application;
        internal readonly XElement Element;

        protected ServerObject(Application application, XElement element)
        {
            Application = application;
            Element = element;
        }

        public string Name
        {
            get { return (string)Element.Attribute("Name") ?? ""; }
            set { Element.SetAttributeValue("Name", value); }
        }

        public void Export(string FileNameToExport, int ExportOption = 0)
        {
            new XDocument(new XElement(Element)).Save(FileNameToExport);
        }

        internal XElement Child(string name)
        {
            if (Element.Element(name) == null)
            {
                Element.Add(new XElement(name));
            }
            return Element.Element(name);
        }
    }

    class Project : ServerObject, IProject
    {
        public Project(Application application, XElement element) : base(application, element)
        {
        }

        public IVariables Variables
        {
            get { return new Collection(Application, Child("Variables"), "Variable"); }
        }

        public IProgram Program
        {
            get { return new Program(Application, Child("Program")); }
        }

        public IConfiguration Configuration
        {
            get { return new Configuration(Application, Child("Configuration")); }
        }

        public IFctModules FctModules
        {
            get { return new Collection(Application, Child("FctModules"), "FctModule"); }
        }

        public INetworks Networks
        {
            get { return new Collection(Application, Child("Networks"), "Network"); }
        }

        public void BuildAll()
        {
            Check("BUILD", "Build");
        }

        public void Analyze()
        {
            Check("ANALYZE", "Analysis");
        }

        /// <summary>
        /// Goes through every section and functional module, writing a line for each to the tab,
        /// and throws when one of them holds an error.
        /// </summary>
        private void Check(string tab, string what)
        {
            List<string> lines = Application.Output.Clear(tab);
            int errors = 0;
            int warnings = 0;
            foreach (XElement item in Element.Descendants().Where(e => e.Name == "Section" || e.Name == "FctModule"))
            {
                string line = item.Name.LocalName + " " + (string)item.Attribute("Name");
                if (item.Attribute("Error") != null)
                {
                    errors++;
                    line += ": error: " + (string)item.Attribute("Error");
                }
                else if (item.Attribute("Warning") != null)
                {
                    warnings++;
                    line += ": warning: " + (string)item.Attribute("Warning");
                }
                lines.Add(line + (line.Contains(": ") ? "" : ": ok"));
            }
            lines.Add(what + ": " + errors + " error(s), " + warnings + " warning(s)");
            if (errors > 0)
            {
                throw new InvalidOperationException(what + " of project " + Name + " failed with " + errors + " error(s).");
            }
        }

        public void TransferAllPCtoPLC()
        {
            XElement plc = Application.Plc();
            if ((string)plc.Attribute("State") == "Run")
            {
                throw new InvalidOperationException("The PLC must be stopped for a download.");
            }
            plc.SetElementValue("Project", null);
            plc.Add(new XElement(Element));
            plc.Save(Application.PlcFile);
        }

        public void SaveAs(string FileName)
        {
            new XDocument(new XElement("Application", Element)).Save(FileName);
        }
    }

    class Program : ServerObject, IProgram, ITasks
    {
        public Program(Application application, XElement element) : base(application, element)
        {
        }

        public ITasks Tasks
        {
            get { return this; }
        }

        /// <summary>
        /// The Id-th task of the type, PSR_MAST_TASK giving the tasks of Type="MAST".
        /// </summary>
        public ITask Item(object EnumTaskName, int Id = 0)
        {
            string type = EnumTaskName.ToString().Split('_')[1];
            XElement task = Element.Elements("Task").Where(t => (string)t.Attribute("Type") == type).ElementAtOrDefault(Id);
            if (task == null)
            {
                throw new ArgumentException("The program has no " + type + " task " + Id + ".");
            }
            return new Collection(Application, task, "Section");
        }

        public IEnumerator GetEnumerator()
        {
            return Element.Elements("Task").Select(t => new Collection(Application, t, "Section")).ToList().GetEnumerator();
        }
    }

    class Configuration : ServerObject, IConfiguration
    {
        public Configuration(Application application, XElement element) : base(application, element)
        {
        }

        public void Import(string FileNameToImport)
        {
            XElement configuration = XDocument.Load(FileNameToImport).Root.DescendantsAndSelf("Configuration").First();
            Element.ReplaceNodes(configuration.Nodes());
        }
    }

    /// <summary>
    /// The items of one kind in a folder of the project: variables, sections of a task, functional
    /// modules or networks.
    /// </summary>
    class Collection : ServerObject, IVariables, ITask, ISections, IFctModules, INetworks
    {
        private readonly string kind;

        public Collection(Application application, XElement element, string kind) : base(application, element)
        {
            this.kind = kind;
        }

        public ISections Sections
        {
            get { return this; }
        }

        /// <summary>
        /// A snapshot, so items can be deleted while the collection is enumerated.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return Element.Elements(kind).Select(e => new Item(Application, e)).ToList().GetEnumerator();
        }

        /// <summary>
        /// Overwrite replaces a same-named item, KeepPrevious keeps it, Rename adds the new one
        /// under a free name. Each item's outcome goes to the SOURCE tab.
        /// </summary>
        public void ImportWithStrategy(string FileNameToImport, epsrImportOption psrImportStrategy = epsrImportOption.psrImportOptionKeepPrevious)
        {
            List<string> lines = Application.Output.Clear("SOURCE");
            foreach (XElement item in XDocument.Load(FileNameToImport).Root.DescendantsAndSelf(kind).ToList())
            {
                string name = (string)item.Attribute("Name");
                XElement existing = Element.Elements(kind).FirstOrDefault(e => (string)e.Attribute("Name") == name);
                if (existing == null)
                {
                    Element.Add(item);
                    lines.Add(kind + " " + name + " imported.");
                }
                else if (psrImportStrategy == epsrImportOption.psrImportOptionOverwrite)
                {
                    existing.ReplaceWith(item);
                    lines.Add(kind + " " + name + " overwritten.");
                }
                else if (psrImportStrategy == epsrImportOption.psrImportOptionKeepPrevious)
                {
                    lines.Add(kind + " " + name + " kept, the import was skipped.");
                }
                else
                {
                    int suffix = 1;
                    while (Element.Elements(kind).Any(e => (string)e.Attribute("Name") == name + "_" + suffix))
                    {
                        suffix++;
                    }
                    item.SetAttributeValue("Name", name + "_" + suffix);
                    Element.Add(item);
                    lines.Add(kind + " " + name + " imported as " + name + "_" + suffix + ".");
                }
            }
        }
    }

    /// <summary>
    /// One section or functional module.
    /// </summary>
    class Item : ServerObject, ISection, IFctModule
    {
        public Item(Application application, XElement element) : base(application, element)
        {
        }

        public void DetachAllObjects()
        {
            Element.Elements("Object").Remove();
        }

        public void Delete()
        {
            if (Element.Elements("Object").Any())
            {
                throw new InvalidOperationException("Module " + Name + " still has objects attached.");
            }
            Element.Remove();
        }
    }
}
