// Stand-in for TIA Portal's libraries (Siemens.Engineering.Library). A global library is a plain
// XML file of the stand-in's own, read by GlobalLibraries.Open:
//   <Library>
//     <MasterCopyFolder>
//       <MasterCopy Name="...">any content</MasterCopy>
//       <MasterCopyFolder Name="..."> master copies and folders </MasterCopyFolder>
//     </MasterCopyFolder>
//   </Library>
// The project library has the same <MasterCopyFolder> inside the project file's <ProjectLibrary>.
using System.Xml.Linq;

namespace Siemens.Engineering.Library
{
    public class GlobalLibraryComposition
    {
        public GlobalLibrary Open(string path)
        {
            return new GlobalLibrary(XDocument.Load(path));
        }
    }

    public class GlobalLibrary
    {
        private XDocument document;

        internal GlobalLibrary(XDocument document)
        {
            this.document = document;
        }

        public MasterCopyFolder MasterCopyFolder
        {
            get { return new MasterCopyFolder(Xml.Child(document.Root, "MasterCopyFolder")); }
        }

        /// <summary>
        /// The library is opened read-only, so closing only lets go of it.
        /// </summary>
        public void Close()
        {
            document = null;
        }
    }

    public class ProjectLibrary
    {
        private readonly XElement element;

        internal ProjectLibrary(XElement element)
        {
            this.element = element;
        }

        public MasterCopyFolder MasterCopyFolder
        {
            get { return new MasterCopyFolder(Xml.Child(element, "MasterCopyFolder")); }
        }
    }

    public class MasterCopyFolder : EngineeringObject
    {
        internal MasterCopyFolder(XElement element) : base(element)
        {
        }

        public MasterCopyFolderAggregation Folders
        {
            get { return new MasterCopyFolderAggregation(Element); }
        }

        public MasterCopyAggregation MasterCopies
        {
            get { return new MasterCopyAggregation(Element); }
        }
    }

    public class MasterCopyFolderAggregation : Aggregation<MasterCopyFolder>
    {
        internal MasterCopyFolderAggregation(XElement container) : base(container, "MasterCopyFolder")
        {
        }

        public MasterCopyFolder Create(string name)
        {
            XElement folder = new XElement("MasterCopyFolder", new XAttribute("Name", name));
            Container.Add(folder);
            return new MasterCopyFolder(folder);
        }
    }

    public class MasterCopyAggregation : Aggregation<MasterCopy>
    {
        internal MasterCopyAggregation(XElement container) : base(container, "MasterCopy")
        {
        }

        /// <summary>
        /// Copies a master copy, from this or another library, into this folder.
        /// </summary>
        public MasterCopy CreateFrom(MasterCopy source)
        {
            XElement copy = new XElement(source.Element);
            Container.Add(copy);
            return new MasterCopy(copy);
        }
    }

    public class MasterCopy : EngineeringObject
    {
        internal MasterCopy(XElement element) : base(element)
        {
        }

        public void Delete()
        {
            Element.Remove();
        }
    }
}
