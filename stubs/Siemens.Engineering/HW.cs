// Stand-in for TIA Portal's hardware objects (Siemens.Engineering.HW and .Hmi): views on the
// elements of the stand-in's project file, described in Engineering.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.SW;

namespace Siemens.Engineering.HW
{
    public enum AddressIoType { Input, Output, Other }

    public interface IDevice : IEngineeringObject
    {
        string Name { get; }
        Aggregation<IDeviceItem> DeviceItems { get; }
    }

    public interface IDeviceItem : IEngineeringObject
    {
        string Name { get; }
        string TypeName { get; }
        string Subtype { get; }
        Aggregation<IDeviceItem> DeviceItems { get; }
        Aggregation<AddressObject> Addresses { get; }
    }

    public class DeviceAggregation : Aggregation<Device>
    {
        internal DeviceAggregation(XElement container) : base(container, "Device")
        {
        }
    }

    public class DeviceUserFolder : EngineeringObject
    {
        internal DeviceUserFolder(XElement element) : base(element)
        {
        }

        public DeviceAggregation Devices
        {
            get { return new DeviceAggregation(Element); }
        }

        public Aggregation<DeviceUserFolder> Folders
        {
            get { return new Aggregation<DeviceUserFolder>(Element, "DeviceFolder"); }
        }
    }

    /// <summary>
    /// What devices and device items share: type, subtype and the device items inside.
    /// </summary>
    public abstract class HardwareObject : EngineeringObject
    {
        internal static readonly string[] ItemKinds = { "DeviceItem", "ControllerTarget", "HmiTarget", "InternalDeviceItem", "NonProgrammableTarget" };

        internal HardwareObject(XElement element) : base(element)
        {
        }

        public string TypeName
        {
            get { return (string)Element.Attribute("TypeName") ?? ""; }
        }

        public string Subtype
        {
            get { return (string)Element.Attribute("Subtype") ?? ""; }
        }

        public Aggregation<IDeviceItem> DeviceItems
        {
            get { return new Aggregation<IDeviceItem>(Element, ItemKinds); }
        }
    }

    public class Device : HardwareObject, IDevice
    {
        internal Device(XElement element) : base(element)
        {
        }
    }

    public class DeviceItem : HardwareObject, IDeviceItem
    {
        internal DeviceItem(XElement element) : base(element)
        {
        }

        public Aggregation<AddressObject> Addresses
        {
            get { return new Aggregation<AddressObject>(Element, "Address"); }
        }

        public Mastersystem AddMastersystem(string name)
        {
            XElement mastersystem = new XElement("Mastersystem", new XAttribute("Name", name));
            Element.Add(mastersystem);
            return new Mastersystem(mastersystem);
        }
    }

    public class InternalDeviceItem : DeviceItem
    {
        internal InternalDeviceItem(XElement element) : base(element)
        {
        }
    }

    public class NonProgrammableTarget : DeviceItem
    {
        internal NonProgrammableTarget(XElement element) : base(element)
        {
        }
    }

    public class Mastersystem : EngineeringObject
    {
        internal Mastersystem(XElement element) : base(element)
        {
        }
    }

    public class AddressObject : EngineeringObject
    {
        internal AddressObject(XElement element) : base(element)
        {
        }

        public AddressIoType IoType
        {
            get { return (AddressIoType)Enum.Parse(typeof(AddressIoType), (string)Element.Attribute("IoType") ?? "Other"); }
        }

        public int StartAddress
        {
            get { return Xml.Int(Element, "StartAddress"); }
        }

        public int Length
        {
            get { return Xml.Int(Element, "Length"); }
        }

        public bool BitAddress
        {
            get { return (bool?)Element.Attribute("BitAddress") ?? false; }
        }
    }

    public class ControllerTarget : DeviceItem
    {
        internal ControllerTarget(XElement element) : base(element)
        {
        }

        public ControllerTagSystemFolder ControllerTagFolder
        {
            get { return new ControllerTagSystemFolder(Xml.Child(Element, "Tags")); }
        }

        public ProgramblockSystemFolder ProgramblockFolder
        {
            get { return new ProgramblockSystemFolder(Xml.Child(Element, "Blocks")); }
        }

        public ExternalSourceSystemFolder ExternalSourceFolder
        {
            get { return new ExternalSourceSystemFolder(Xml.Child(Element, "Sources")); }
        }

        public ControllerDatatypeSystemFolder ControllerDatatypeFolder
        {
            get { return new ControllerDatatypeSystemFolder(Xml.Child(Element, "Types")); }
        }

        /// <summary>
        /// Software: one message for each block with the block's messages. Hardware: one message
        /// for each device item of the device with that item's messages.
        /// </summary>
        public CompilerResult Compile(CompilerOptions options, BuildOptions buildOptions)
        {
            // This stub compiles nothing: for software it sets each block's CompileDate and
            // returns the <Message> elements stored under the block, and for hardware it returns
            // the stored messages of every device item in the enclosing device. TIA Portal, by
            // contrast, compiles the program or the configuration.
            if (options == CompilerOptions.Software)
            {
                return new CompilerResult(ProgramblockFolder.Element.Descendants("Block").Select(b => Block.CompileMessage(b)));
            }
            XElement device = Element.Ancestors("Device").FirstOrDefault() ?? Element;
            DateTime time = DateTime.Now;
            return new CompilerResult(device.Descendants().Where(e => ItemKinds.Contains(e.Name.LocalName))
                .Select(e => CompilerResultMessage.Group(e, "Hardware of " + (string)e.Attribute("Name") + " compiled.", time)));
        }
    }

    public class Subnet : EngineeringObject
    {
        internal Subnet(XElement element) : base(element)
        {
        }

        /// <summary>
        /// The nodes of the project's device items that name this subnet.
        /// </summary>
        public IEnumerable<Node> Nodes
        {
            get { return Element.Document.Descendants("Node").Where(n => (string)n.Attribute("Subnet") == Name).Select(n => new Node(n)).ToList(); }
        }
    }

    public class Node : EngineeringObject
    {
        internal Node(XElement element) : base(element)
        {
        }

        public Subnet AddSubnet(string name)
        {
            XElement subnet = new XElement("Subnet", new XAttribute("Name", name));
            Element.Document.Root.Add(subnet);
            Element.SetAttributeValue("Subnet", name);
            return new Subnet(subnet);
        }

        public void AssignToSubnet(Subnet subnet)
        {
            Element.SetAttributeValue("Subnet", subnet.Name);
        }

        /// <summary>
        /// The node element's attribute of that name: an int where it reads as one, else its text.
        /// </summary>
        public object GetAttribute(string name)
        {
            string text = (string)Element.Attribute(name);
            int number;
            return Int32.TryParse(text, out number) ? (object)number : text;
        }
    }
}

namespace Siemens.Engineering.Hmi
{
    public class HmiTarget : HW.DeviceItem
    {
        internal HmiTarget(XElement element) : base(element)
        {
        }
    }
}
