// Stand-in for TIA Portal's Openness API (Siemens.Engineering.dll), which is not on these machines.
// It declares only the types and members that tiacli calls. A project is a plain XML file of the
// stand-in's own, read by Projects.Open and written back by Project.Save:
//
//   <Project>
//     <Device Name TypeName Subtype>               devices at the root ...
//       <ControllerTarget Name TypeName Subtype>   device items, nested to any depth: DeviceItem,
//                                                  ControllerTarget, HmiTarget, InternalDeviceItem,
//                                                  NonProgrammableTarget
//         <Node Name Subnet="subnet name" _PUBLIC_DeviceNumber="1" .../>
//         <Address IoType StartAddress Length BitAddress/>
//         <Message .../>                            hardware compile messages (see below)
//         <Tags>                                    controller tag system folder
//           <TagTable Name><Tag Name DataType Address Comment/></TagTable>
//           <TagFolder Name> tag tables and tag folders </TagFolder>
//         </Tags>
//         <Blocks>                                  program block system folder
//           <Block Name Type="OB|FB|FC|DB" Language="LAD|FBD|STL|SCL|DB|GRAPH" KnowHowProtected>
//             <Number>1</Number> <Text>SCL source</Text> <Message .../>
//           </Block>
//           <BlockFolder Name> blocks and block folders </BlockFolder>
//           <SystemBlocks><SystemBlockFolder Name> blocks and such folders </SystemBlockFolder></SystemBlocks>
//         </Blocks>
//         <Sources><Source Name>text</Source></Sources>   external sources
//         <Types><Type Name>text</Type></Types>            PLC data types
//       </ControllerTarget>
//     </Device>
//     <DeviceFolder Name> devices and device folders </DeviceFolder>
//     <Subnet Name/>
//     <ProjectLibrary><MasterCopyFolder> <MasterCopy Name>...</MasterCopy> and
//                     <MasterCopyFolder Name> </MasterCopyFolder></ProjectLibrary>
//   </Project>
//
// Compile results come from <Message Description Path Errors="n" Warnings="n"> elements, nested to
// any depth: a block holds its software messages, a device item its hardware messages. A message
// counts its own errors and warnings and those of its children.
// Exports write the item's element inside <Document>; imports read it back. Export options do not
// change what is written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Siemens.Engineering.HW;
using Siemens.Engineering.Library;

namespace Siemens.Engineering
{
    public enum TiaPortalMode { WithUserInterface, WithoutUserInterface }

    [Flags]
    public enum ExportOptions { None = 0, WithDefaults = 1, WithReadOnly = 2 }

    public enum ImportOptions { None, Override }

    public interface IEngineeringObject
    {
    }

    public interface IEngineeringInstance : IEngineeringObject
    {
        IEngineeringObject Parent { get; }
    }

    public class TiaPortal : IDisposable
    {
        public TiaPortal(TiaPortalMode mode)
        {
            Projects = new ProjectComposition();
            GlobalLibraries = new GlobalLibraryComposition();
        }

        public event EventHandler Disposed;

        public ProjectComposition Projects { get; private set; }

        public GlobalLibraryComposition GlobalLibraries { get; private set; }

        public void Dispose()
        {
            foreach (Project project in Projects.Opened.ToList())
            {
                project.Close();
            }
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ProjectComposition
    {
        internal readonly List<Project> Opened = new List<Project>();

        public Project Open(string path)
        {
            Project project = new Project(this, path, XDocument.Load(path));
            Opened.Add(project);
            return project;
        }
    }

    public class Project : IEngineeringObject
    {
        private readonly ProjectComposition composition;
        private readonly XDocument document;

        internal Project(ProjectComposition composition, string path, XDocument document)
        {
            this.composition = composition;
            Path = path;
            this.document = document;
            document.AddAnnotation(this);
        }

        public string Path { get; private set; }

        public DeviceAggregation Devices
        {
            get { return new DeviceAggregation(document.Root); }
        }

        public Aggregation<DeviceUserFolder> DeviceFolders
        {
            get { return new Aggregation<DeviceUserFolder>(document.Root, "DeviceFolder"); }
        }

        public Aggregation<Subnet> Subnets
        {
            get { return new Aggregation<Subnet>(document.Root, "Subnet"); }
        }

        public ProjectLibrary ProjectLibrary
        {
            get { return new ProjectLibrary(Xml.Child(document.Root, "ProjectLibrary")); }
        }

        public void Save()
        {
            document.Save(Path);
        }

        public void Close()
        {
            composition.Opened.Remove(this);
        }
    }

    /// <summary>
    /// Base of the stand-in's objects: each one is a view on one element of the project file.
    /// </summary>
    public abstract class EngineeringObject : IEngineeringInstance
    {
        internal readonly XElement Element;

        internal EngineeringObject(XElement element)
        {
            Element = element;
        }

        public string Name
        {
            get { return (string)Element.Attribute("Name") ?? ""; }
        }

        public IEngineeringObject Parent
        {
            get
            {
                XElement parent = Element.Parent;
                if (parent == null)
                {
                    return null;
                }
                return parent.Parent == null ? (IEngineeringObject)parent.Document.Annotation<Project>() : Xml.Wrap(parent);
            }
        }

        /// <summary>
        /// Writes this item's element into an XML file, as an export of TIA Portal would.
        /// </summary>
        public void Export(string path, ExportOptions options)
        {
            new XDocument(new XElement("Document", new XElement(Element))).Save(path);
        }
    }

    /// <summary>
    /// The child elements of one name under a folder element, each seen as an object of type T.
    /// </summary>
    public class Aggregation<T> : IEnumerable<T> where T : class
    {
        internal readonly XElement Container;
        private readonly string[] elementNames;

        internal Aggregation(XElement container, params string[] elementNames)
        {
            Container = container;
            this.elementNames = elementNames;
        }

        internal IEnumerable<XElement> Elements
        {
            get { return Container.Elements().Where(e => elementNames.Contains(e.Name.LocalName)); }
        }

        public int Count
        {
            get { return Elements.Count(); }
        }

        public T Find(string name)
        {
            return Elements.Where(e => (string)e.Attribute("Name") == name).Select(e => Xml.Wrap(e) as T).FirstOrDefault();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // A snapshot, so items can be deleted while the collection is enumerated.
            return Elements.ToList().Select(e => Xml.Wrap(e) as T).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Reads the item that an export wrote to the file. A same-named item within scope is
        /// replaced in place with Override; with None it makes the import fail, as in TIA Portal.
        /// </summary>
        internal T ImportFile(string path, ImportOptions options)
        {
            XElement scope = Container.AncestorsAndSelf().First(e => e.Parent == null || e.Parent.Name.LocalName == "ControllerTarget");
            XElement item = XDocument.Load(path).Root.Elements().FirstOrDefault(e => elementNames.Contains(e.Name.LocalName));
            if (item == null)
            {
                throw new InvalidDataException("File " + path + " holds no " + elementNames[0] + ".");
            }
            return Xml.Wrap(Xml.Store(Container, scope, item, options)) as T;
        }
    }

    internal static class Xml
    {
        public static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }

        /// <summary>
        /// Puts item into container, or in place of the same-named element of its kind within scope.
        /// </summary>
        public static XElement Store(XElement container, XElement scope, XElement item, ImportOptions options)
        {
            XElement existing = scope.Descendants(item.Name).FirstOrDefault(e => (string)e.Attribute("Name") == (string)item.Attribute("Name"));
            if (existing == null)
            {
                container.Add(item);
            }
            else if (options == ImportOptions.Override)
            {
                existing.ReplaceWith(item);
            }
            else
            {
                throw new InvalidOperationException("An object with the name '" + (string)item.Attribute("Name") + "' already exists.");
            }
            return item;
        }

        public static int Int(XElement element, string name)
        {
            int value;
            Int32.TryParse((string)element.Attribute(name) ?? (string)element.Element(name), out value);
            return value;
        }

        public static EngineeringObject Wrap(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Device": return new Device(element);
                case "DeviceFolder": return new DeviceUserFolder(element);
                case "DeviceItem": return new DeviceItem(element);
                case "ControllerTarget": return new ControllerTarget(element);
                case "HmiTarget": return new Hmi.HmiTarget(element);
                case "InternalDeviceItem": return new InternalDeviceItem(element);
                case "NonProgrammableTarget": return new NonProgrammableTarget(element);
                case "Subnet": return new Subnet(element);
                case "Address": return new AddressObject(element);
                case "Block": return new SW.Block(element);
                case "Source": return new SW.ExternalSource(element);
                case "TagTable": return new SW.ControllerTagTable(element);
                case "Tag": return new SW.ControllerTag(element);
                case "Type": return new SW.ControllerDatatype(element);
                case "MasterCopy": return new MasterCopy(element);
                case "MasterCopyFolder": return new MasterCopyFolder(element);
                case "BlockFolder": return new SW.ProgramblockUserFolder(element);
                case "SystemBlockFolder": return new SW.SystemblockComponentFolder(element);
                case "TagFolder": return new SW.ControllerTagUserFolder(element);
            }
            return null;
        }
    }
}
