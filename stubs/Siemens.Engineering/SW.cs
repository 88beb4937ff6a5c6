// Stand-in for TIA Portal's software objects (Siemens.Engineering.SW): program blocks, external
// sources, tag tables and PLC data types, as views on the stand-in's project file (see
// Engineering.cs). Generating blocks reads the SCL headers of an external source; generating a
// source writes the blocks' SCL text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Siemens.Engineering.Compiler;

namespace Siemens.Engineering.SW
{
    public enum ProgrammingLanguage { LAD, FBD, STL, SCL, DB, GRAPH }

    public enum BlockType { OB, FB, FC, DB }

    public interface IBlock : IEngineeringObject
    {
        string Name { get; }
        int Number { get; }
        BlockType Type { get; }
        ProgrammingLanguage ProgrammingLanguage { get; }
        bool IsKnowHowProtected { get; }
        bool IsConsistent { get; }
        DateTime CompileDate { get; }
        DateTime ModifiedDate { get; }
        string HeaderAuthor { get; }
        string HeaderFamily { get; }
        string HeaderName { get; }
        string HeaderVersion { get; }
        CompilerResult Compile(BuildOptions options);
        void Export(string path, ExportOptions options);
    }

    public interface IBlockAggregation : IEnumerable<IBlock>
    {
        void Delete(IBlock block);
        void Import(string path, ImportOptions options);
    }

    public class Block : EngineeringObject, IBlock
    {
        /// <summary>
        /// SCL keyword of each block type.
        /// </summary>
        internal static readonly Dictionary<BlockType, string> Keywords = new Dictionary<BlockType, string>
        {
            { BlockType.OB, "ORGANIZATION_BLOCK" }, { BlockType.FB, "FUNCTION_BLOCK" }, { BlockType.FC, "FUNCTION" }, { BlockType.DB, "DATA_BLOCK" }
        };

        internal Block(XElement element) : base(element)
        {
        }

        public int Number
        {
            get { return Xml.Int(Element, "Number"); }
        }

        public BlockType Type
        {
            get { return (BlockType)Enum.Parse(typeof(BlockType), (string)Element.Attribute("Type") ?? "FC"); }
        }

        public ProgrammingLanguage ProgrammingLanguage
        {
            get { return (ProgrammingLanguage)Enum.Parse(typeof(ProgrammingLanguage), (string)Element.Attribute("Language") ?? "LAD"); }
        }

        public bool IsKnowHowProtected
        {
            get { return (bool?)Element.Attribute("KnowHowProtected") ?? false; }
        }

        public bool IsConsistent
        {
            get { return Element.Descendants("Message").All(m => Xml.Int(m, "Errors") == 0); }
        }

        public DateTime CompileDate
        {
            get { return (DateTime?)Element.Attribute("CompileDate") ?? DateTime.MinValue; }
        }

        public DateTime ModifiedDate
        {
            get { return (DateTime?)Element.Attribute("ModifiedDate") ?? DateTime.MinValue; }
        }

        public string HeaderAuthor
        {
            get { return (string)Element.Attribute("Author") ?? ""; }
        }

        public string HeaderFamily
        {
            get { return (string)Element.Attribute("Family") ?? ""; }
        }

        public string HeaderName
        {
            get { return (string)Element.Attribute("Title") ?? ""; }
        }

        public string HeaderVersion
        {
            get { return (string)Element.Attribute("Version") ?? ""; }
        }

        public CompilerResult Compile(BuildOptions options)
        {
            // Nothing is compiled in this stub. The block's CompileDate is set to now and its
            // stored <Message> elements are returned, unlike TIA Portal, which compiles the block.
            return new CompilerResult(new[] { CompileMessage(Element) });
        }

        internal static CompilerResultMessage CompileMessage(XElement block)
        {
            DateTime time = DateTime.Now;
            block.SetAttributeValue("CompileDate", time);
            return CompilerResultMessage.Group(block, "Block " + (string)block.Attribute("Name") + " compiled.", time);
        }

        /// <summary>
        /// The block's SCL text; a block without one gets an empty declaration of its type.
        /// </summary>
        internal string SourceText
        {
            get
            {
                if (IsKnowHowProtected)
                {
                    throw new InvalidOperationException("Block " + Name + " is know-how protected.");
                }
                string keyword = Keywords[Type];
                return (string)Element.Element("Text") ?? keyword + " \"" + Name + "\"\nBEGIN\nEND_" + keyword;
            }
        }
    }

    public class BlockAggregation : Aggregation<IBlock>, IBlockAggregation
    {
        internal BlockAggregation(XElement container) : base(container, "Block")
        {
        }

        public void Delete(IBlock block)
        {
            ((Block)block).Element.Remove();
        }

        public void Import(string path, ImportOptions options)
        {
            ((Block)ImportFile(path, options)).Element.SetAttributeValue("ModifiedDate", DateTime.Now);
        }
    }

    public abstract class BlockFolder : EngineeringObject
    {
        internal BlockFolder(XElement element) : base(element)
        {
        }

        public BlockAggregation Blocks
        {
            get { return new BlockAggregation(Element); }
        }
    }

    public class ProgramblockSystemFolder : BlockFolder
    {
        internal ProgramblockSystemFolder(XElement element) : base(element)
        {
        }

        public Aggregation<ProgramblockUserFolder> Folders
        {
            get { return new Aggregation<ProgramblockUserFolder>(Element, "BlockFolder"); }
        }

        /// <summary>
        /// The folder of system blocks, or null when the controller has none.
        /// </summary>
        public SystemblockSystemFolder SystemFolder
        {
            get { return Element.Element("SystemBlocks") == null ? null : new SystemblockSystemFolder(Element.Element("SystemBlocks")); }
        }

        public void GenerateSourceFromBlocks(IEnumerable<IBlock> blocks, string path)
        {
            // This stub writes each block's stored Text element, or an empty declaration of its
            // type where there is none. TIA Portal instead produces the source from the block's
            // program.
            File.WriteAllText(path, String.Join("\n\n", blocks.Select(b => ((Block)b).SourceText)) + "\n");
        }
    }

    public class ProgramblockUserFolder : BlockFolder
    {
        internal ProgramblockUserFolder(XElement element) : base(element)
        {
        }

        public Aggregation<ProgramblockUserFolder> Folders
        {
            get { return new Aggregation<ProgramblockUserFolder>(Element, "BlockFolder"); }
        }
    }

    public class SystemblockSystemFolder : EngineeringObject
    {
        internal SystemblockSystemFolder(XElement element) : base(element)
        {
        }

        public Aggregation<SystemblockComponentFolder> Folders
        {
            get { return new Aggregation<SystemblockComponentFolder>(Element, "SystemBlockFolder"); }
        }
    }

    public class SystemblockComponentFolder : BlockFolder
    {
        internal SystemblockComponentFolder(XElement element) : base(element)
        {
        }

        public Aggregation<SystemblockComponentFolder> Folders
        {
            get { return new Aggregation<SystemblockComponentFolder>(Element, "SystemBlockFolder"); }
        }
    }

    public class ExternalSourceSystemFolder : EngineeringObject
    {
        internal ExternalSourceSystemFolder(XElement element) : base(element)
        {
        }

        public ExternalSourceAggregation ExternalSources
        {
            get { return new ExternalSourceAggregation(Element); }
        }
    }

    public class ExternalSourceAggregation : Aggregation<ExternalSource>
    {
        internal ExternalSourceAggregation(XElement container) : base(container, "Source")
        {
        }

        /// <summary>
        /// Keeps the file's text in the project as a source of that name.
        /// </summary>
        public ExternalSource CreateFromFile(string name, string path)
        {
            XElement source = new XElement("Source", new XAttribute("Name", name), File.ReadAllText(path));
            Xml.Store(Container, Container, source, ImportOptions.None);
            return new ExternalSource(source);
        }

        public void Delete(ExternalSource source)
        {
            source.Element.Remove();
        }
    }

    public class ExternalSource : EngineeringObject
    {
        private static readonly Regex header = new Regex("^\\s*(FUNCTION_BLOCK|FUNCTION|DATA_BLOCK|ORGANIZATION_BLOCK|TYPE)\\s+\"?([^\"\\s:]+)\"?", RegexOptions.Multiline);

        internal ExternalSource(XElement element) : base(element)
        {
        }

        /// <summary>
        /// Creates or replaces each block and data type that the source declares, from its header
        /// line to the matching END_ line. A source with no declaration, or with one left open,
        /// changes nothing and throws.
        /// </summary>
        public void GenerateBlocksFromSourceAndCompile()
        {
            string text = Element.Value;
            List<Match> declarations = new List<Match>();
            List<string> texts = new List<string>();
            // Only the header and END_ lines are matched, and the text between them is stored as
            // it is. So no SCL syntax is checked and nothing is compiled, unlike TIA Portal, which
            // compiles the source into blocks.
            for (Match match = header.Match(text); match.Success; match = header.Match(text, texts.Last().Length + match.Index))
            {
                Match end = new Regex("^\\s*END_" + match.Groups[1].Value + "\\b", RegexOptions.Multiline).Match(text, match.Index + match.Length);
                if (!end.Success)
                {
                    throw new InvalidDataException("Source " + Name + ": " + match.Groups[2].Value + " is not closed by END_" + match.Groups[1].Value + ".");
                }
                declarations.Add(match);
                texts.Add(text.Substring(match.Index, end.Index + end.Length - match.Index));
            }
            if (declarations.Count == 0)
            {
                throw new InvalidDataException("Source " + Name + " declares no block.");
            }
            XElement controller = Element.Parent.Parent;
            for (int i = 0; i < declarations.Count; i++)
            {
                string keyword = declarations[i].Groups[1].Value;
                string name = declarations[i].Groups[2].Value;
                if (keyword == "TYPE")
                {
                    XElement type = new XElement("Type", new XAttribute("Name", name), new XElement("Text", texts[i].Trim()));
                    Xml.Store(Xml.Child(controller, "Types"), Xml.Child(controller, "Types"), type, ImportOptions.Override);
                    continue;
                }
                BlockType blockType = Block.Keywords.First(k => k.Value == keyword).Key;
                XElement blocks = Xml.Child(controller, "Blocks");
                List<Block> ofType = blocks.Descendants("Block").Select(b => new Block(b)).Where(b => b.Type == blockType).ToList();
                Block existing = ofType.FirstOrDefault(b => b.Name == name);
                int number = existing != null ? existing.Number : ofType.Select(b => b.Number).DefaultIfEmpty(0).Max() + 1;
                XElement block = new XElement("Block", new XAttribute("Name", name), new XAttribute("Type", blockType),
                    new XAttribute("Language", blockType == BlockType.DB ? ProgrammingLanguage.DB : ProgrammingLanguage.SCL),
                    new XAttribute("ModifiedDate", DateTime.Now), new XElement("Number", number), new XElement("Text", texts[i].Trim()));
                Xml.Store(blocks, blocks, block, ImportOptions.Override);
            }
        }
    }

    public class ControllerTagSystemFolder : EngineeringObject
    {
        internal ControllerTagSystemFolder(XElement element) : base(element)
        {
        }

        public ControllerTagTableAggregation TagTables
        {
            get { return new ControllerTagTableAggregation(Element); }
        }

        public Aggregation<ControllerTagUserFolder> Folders
        {
            get { return new Aggregation<ControllerTagUserFolder>(Element, "TagFolder"); }
        }
    }

    public class ControllerTagUserFolder : ControllerTagSystemFolder
    {
        internal ControllerTagUserFolder(XElement element) : base(element)
        {
        }
    }

    public class ControllerTagTableAggregation : Aggregation<ControllerTagTable>
    {
        internal ControllerTagTableAggregation(XElement container) : base(container, "TagTable")
        {
        }

        public void Import(string path, ImportOptions options)
        {
            ImportFile(path, options);
        }
    }

    public class ControllerTagTable : EngineeringObject
    {
        internal ControllerTagTable(XElement element) : base(element)
        {
        }

        public Aggregation<ControllerTag> Tags
        {
            get { return new Aggregation<ControllerTag>(Element, "Tag"); }
        }
    }

    public class ControllerTag : EngineeringObject
    {
        internal ControllerTag(XElement element) : base(element)
        {
        }

        public string DataTypeName
        {
            get { return (string)Element.Attribute("DataType") ?? ""; }
        }

        public string LogicalAddress
        {
            get { return (string)Element.Attribute("Address") ?? ""; }
        }

        public string Comment
        {
            get { return (string)Element.Attribute("Comment") ?? ""; }
        }
    }

    public class ControllerConstant : EngineeringObject
    {
        internal ControllerConstant(XElement element) : base(element)
        {
        }
    }

    public class ControllerDatatypeSystemFolder : EngineeringObject
    {
        internal ControllerDatatypeSystemFolder(XElement element) : base(element)
        {
        }

        public ControllerDatatypeAggregation Datatypes
        {
            get { return new ControllerDatatypeAggregation(Element); }
        }
    }

    public class ControllerDatatypeAggregation : Aggregation<ControllerDatatype>
    {
        internal ControllerDatatypeAggregation(XElement container) : base(container, "Type")
        {
        }

        public void Import(string path, ImportOptions options)
        {
            ImportFile(path, options);
        }
    }

    public class ControllerDatatype : EngineeringObject
    {
        internal ControllerDatatype(XElement element) : base(element)
        {
        }
    }
}
