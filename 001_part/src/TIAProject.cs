using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Siemens.Engineering;
using Siemens.Engineering.Compiler;
using Siemens.Engineering.Hmi;
using Siemens.Engineering.HW;
using Siemens.Engineering.Library;
using Siemens.Engineering.SW;

public class TIAProject
{
    /// <summary>
    /// Both fields are static, so every TIAProject instance shares the most recently created portal
    /// and project.
    /// </summary>
    public static TiaPortal tiaPortal;
    public static Siemens.Engineering.Project project;

    /// <summary>
    /// The project this instance opened; the destructor closes the shared project only while it is
    /// this one.
    /// </summary>
    private Siemens.Engineering.Project openedProject;

    /// <summary>
    /// ControllerType allows to distinguish between a controller ControllerTarget and an HMI HmiTarget.
    /// </summary>
    public enum ControllerType { PLC, HMI }

    /// <summary>
    /// Constructor for the TIAProject class.
    /// </summary>
    /// <param name="projectPath">Path to the TIA project to work with.</param>
	public TIAProject(string projectPath)
    {
        // Instantiate TIA Portal
        TIAProject.tiaPortal = InstantiateTIAP();

        // Open existing project; a failed open disposes the portal started for it
        try
        {
            TIAProject.project = openedProject = OpenProject(projectPath);
        }
        catch
        {
            DisposeTIAP();
            throw;
        }
    }

    /// <summary>
    /// Destructor of the TIAProject class.
    /// </summary>
    ~TIAProject()
    {
        // Runs on the finalizer thread at an unspecified time. It closes the shared project only if
        // this instance opened it and it is still open, as CloseProject throws on a null project.
        Logger.logDebug("TIAProject destructor");
        if (project != null && project == openedProject)
        {
            CloseProject();
        }
	}

    /// <summary>
    /// Instantiates the TIA Portal.
    /// </summary>
    /// <param name="tiaPortalMode"> Sets if TIA Portal will open in WithUserInterface or WithoutUserInterface.</param>
    /// <returns>TIA Portal instance.</returns>
    public static TiaPortal InstantiateTIAP(TiaPortalMode tiaPortalMode = TiaPortalMode.WithoutUserInterface)
    {
        Logger.logDebug("Instantiating TIA Portal.");
        // Defaults to no user interface. The Disposed handler only logs the event.
        TiaPortal tiaPortal = new TiaPortal(tiaPortalMode);
        Logger.logDebug("TIA Portal instantiated.");
        tiaPortal.Disposed += TIAPortalDisposed;
        return tiaPortal;
    }

    /// <summary>
    /// Logs the disposal of the TIA Portal.
    /// </summary>
    /// <param name="sender">TIA Portal instance.</param>
    /// <param name="e">Event arguments.</param>
    private static void TIAPortalDisposed(object sender, EventArgs e)
    {
        Logger.logDebug("TIA Portal was disposed");
    }

    /// <summary>
    /// Disposes the TIA Portal.
    /// </summary>
    /// <exception cref="ArgumentNullException">TIAP instance is null.</exception>
    public void DisposeTIAP()
    {
        Logger.logDebug("Dispose TIA Portal");
        if (tiaPortal == null)
        {
            // Throws only when no portal was ever set. Calling this twice reaches Dispose twice.
            throw new ArgumentNullException("DisposeTIAP: Invalid parameter.");
        }
        Logger.logDebug("Disposing TIA Portal...");

        // Dispose TIA Portal
        tiaPortal.Dispose();
    }

    /// <summary>
    /// Opens a TIA Project.
    /// </summary>
	/// <param name="projectPath"> Path to the project.</param>
    /// <returns>TIA Project instance.</returns>
    /// <exception cref="ArgumentNullException">TIAP instance is null or projectPath is empty.</exception>
	public Project OpenProject(string projectPath)
    {
        Logger.logDebug("Opening project: " + projectPath);
        // The portal must be instantiated before a project can be opened; the constructor does
        // these two steps in that order.
        if (tiaPortal == null || string.IsNullOrEmpty(projectPath))
        {
            throw new ArgumentNullException("OpenProject: Invalid parameter.");
        }
        // Open an existing TIA Portal project
        Project project = tiaPortal.Projects.Open(projectPath);

        Logger.logInfo("Project opened: " + project.Path);
		return project;
    }

    /// <summary>
    /// Enumerates all devices present in the project.
    /// </summary>
    /// <exception cref="ArgumentNullException">Project is null.</exception>
    public void EnumerateDevicesInProject()
    {
		Logger.logDebug("EnumerateDevicesInProject");

		if(project == null)
        {
			throw new ArgumentNullException("project in EnumerateDevicesInProject");
		}

		// Enumerate devices that reside in the project level
		Logger.logDebug("Searching devices in the project...");
		// The heading is only printed when the project root holds devices; devices inside device
		// folders are listed afterwards.
		if (project.Devices.Count > 0)
		{
			Logger.logInfo("Devices in the project:");
		}
		EnumerateDevices(project.Devices);

		// Iterate through the DeviceFolders in the TIA Portal Project
		Logger.logDebug("Searching devices in the folders...");
		foreach (DeviceUserFolder deviceUserFolder in project.DeviceFolders)
		{
			// Enumerate devices in the current device folder
			EnumerateDevicesInUserFolder(deviceUserFolder);
		}
    }

    /// <summary>
    /// Enumerates all devices present in a given DeviceAggregation.
    /// </summary>
    /// <param name="deviceAggregation">Device aggregation to apply algorithm to.</param>
    /// <param name="indent">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">DeviceAggregation is null.</exception>
    public void EnumerateDevices(DeviceAggregation deviceAggregation, string indent = " ")
    {
		Logger.logDebug("EnumerateDevices");

		if(deviceAggregation == null)
        {
			throw new ArgumentNullException("deviceAggregation in EnumerateDeviceObjects.");
        }

        Logger.logDebug("Iterating through devices...");
        // Iterate through all devices in the device aggregation
        foreach (Device device in deviceAggregation)
        {
            // Print information about the device
            printDeviceInfo(device);

            // Iterate through all DeviceItems of the device
            foreach (IDeviceItem deviceItem in device.DeviceItems)
            {
                // Iterate through all DeviceItems and access 
                // attributes and services of the DeviceItems
                IterateDeviceItems(deviceItem, indent);
            }
        }
    }

    /// <summary>
    /// Enumerates all devices present in a given DeviceUserFolder.
    /// </summary>
    /// <param name="deviceUserFolder">Device aggregation to apply algorithm to.</param>
    /// <param name="indent">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">DeviceUserFolder is null.</exception>
    public void EnumerateDevicesInUserFolder(DeviceUserFolder deviceUserFolder, string indent = " ")
    {
        // Check parameter value
        if(deviceUserFolder == null)
        {
            throw new ArgumentNullException("deviceUserFolder in function EnumerateDevicesInUserFolder");
        }
        Logger.logDebug("Searching devices in the " + deviceUserFolder.Name + " folder...");

        if (deviceUserFolder.Devices.Count > 0)
        {
            Logger.logInfo("Devices in the folder: " + deviceUserFolder.Name);
        }
        // Enumerate the devices contained in the device folder
        EnumerateDevices(deviceUserFolder.Devices, indent);

        //Iterate through subfolders of the device folder
        Logger.logDebug("Iterating through subfolders of " + deviceUserFolder.Name + " folder...");
        // Recurses into nested device folders, adding one space of indentation per level.
        foreach (DeviceUserFolder subfolder in deviceUserFolder.Folders)
        {
            // The indentation is increased for better readability, 
            // because the subfolder is located on a lower level in the project structure
            EnumerateDevicesInUserFolder(subfolder, indent + " ");
        }
    }

    /// <summary>
    /// Recursive method to iterate through all DeviceItems and access 
    /// attributes and services of the DeviceItems.
    /// </summary>
    /// <param name="deviceItem"> Device item.</param>
    /// <param name="indent">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">DeviceItem is null.</exception>
    private void IterateDeviceItems(IDeviceItem deviceItem, string indent = " ")
    {
        // Check paramater value
        if(deviceItem == null)
        {
            throw new ArgumentNullException("deviceItem in function IterateDeviceItems");
        }
        // Get the type name of the device item
        printDeviceItemInfo(deviceItem, indent);

        // !Iterate = recursive, using itself, similar to a recursive function 
        // Since a DeviceItem can contain other subitems, an iteration in the recursive function is required 
        // to get to all subitems
        foreach (IDeviceItem deviceItemSub in deviceItem.DeviceItems)
        {
            // Each nesting level adds two characters, which print as two dashes.
            IterateDeviceItems(deviceItemSub, indent + "  ");
        }
    }

    /// <summary>
    /// Prints information about a device item.
    /// </summary>
    /// <param name="deviceItem">Device item to print information from.</param>
    /// <param name="indent">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">DeviceItem is null.</exception>
    public void printDeviceItemInfo(IDeviceItem deviceItem, string indent = "")
    {
        if(deviceItem == null)
        {
            throw new ArgumentNullException("deviceItem in function printDeviceItemInfo");
        }
        // Spaces in the indent print as dashes, so an indent of "   " gives "|---DeviceItem: ...".
        Console.Write("|" + indent.Replace(' ', '-') + "DeviceItem: " + deviceItem.Name + " [" + deviceItem.TypeName + "/" + deviceItem.Subtype + "]\n");
    }

    /// <summary>
    /// Prints information about a device.
    /// </summary>
    /// <param name="device">Device to print information from.</param>
    /// <param name="indent">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">Device is null.</exception>
    public void printDeviceInfo(Device device, string indent = "")
    {
        if (device == null)
        {
            throw new ArgumentNullException("device in function printDeviceInfo");
        }
        // A device line starts with '+', and its items start with '|'.
        Console.Write("+" + indent.Replace(' ', '-') + "Device " + device.Name + " [" + device.TypeName + "/" + device.Subtype + "]\n");
    }

    /// <summary>
    /// Enumerates Nodes and subnets in a project.
    /// </summary>
    /// <exception cref="ArgumentNullException">Project is null.</exception>
    public void EnumerateSubnets()
    {
		if(project == null)
        {
			throw new ArgumentNullException("project in function " + "EnumerateSubnets");
        }
        // Iterate through all available subnets
        foreach (Siemens.Engineering.HW.Subnet subnet in project.Subnets)
        {
            Logger.log("\nSubnet: " + subnet.Name);
            EnumerateDevicesConnectedToASubnet(subnet);
        }
    }

    /// <summary>
    /// Enumerates devices attached to a subnet.
    /// </summary>
    /// <param name="subnet">Subnet.</param>
    /// <exception cref="ArgumentNullException">Subnet is null.</exception>
    public void EnumerateDevicesConnectedToASubnet(Subnet subnet)
    {
        if(subnet == null)
        {
            throw new ArgumentNullException("subnet in function EnumerateDevicesConnectedToASubnet");
        }
        // Search for the node connected to a subnet
        foreach (Siemens.Engineering.HW.Node node in subnet.Nodes)
        {
            // Identify the parent object containing all information about the station, till it reches the HW object
            Siemens.Engineering.IEngineeringObject attachedObject = node;
            // Walks up the Parent chain from the node until it reaches the Device that owns it.
            // Every node is expected to have a Device ancestor; the cast on the next line assumes
            // each parent is an engineering instance.
            while (!(attachedObject is Siemens.Engineering.HW.Device))
            {
                attachedObject = ((Siemens.Engineering.IEngineeringInstance)attachedObject).Parent;
            }

            // Save reference to the HW object of the device
            Siemens.Engineering.HW.Device device = attachedObject as Siemens.Engineering.HW.Device;
            printDeviceInfo(device, " ");
        }
    }

    /// <summary>
    /// Returns the ControllerTarget of the project.
    /// </summary>
    /// <param name="controllerName">Name of the Target.</param>
    /// <returns>ControllerTarget of the project.</returns>
    /// <exception cref="ArgumentNullException">Project is null or controllerName is empty.</exception>
    public ControllerTarget GetControllerTarget(string controllerName)
    {
        // An empty name is rejected here, so getTarget never receives one from this path.
        if(project == null || string.IsNullOrEmpty(controllerName))
        {
            throw new ArgumentNullException("project/controllerName in function GetHmiTarget");
        }
        // The 'as' cast yields null when no matching target exists; callers check for null.
        return getTarget(controllerName, ControllerType.PLC) as ControllerTarget;
    }

    /// <summary>
    /// Returns the HmiTarget of the project.
    /// </summary>
    /// <param name="controllerName">Controller name</param>
    /// <returns>HmiTarget.</returns>
    /// <exception cref="ArgumentNullException">Project is null or controllerName is empty.</exception>
    public HmiTarget GetHmiTarget(string controllerName)
    {
        if(project == null || string.IsNullOrEmpty(controllerName))
        {
            throw new ArgumentNullException("project/controllerName in function GetHmiTarget");
        }
        return getTarget(controllerName, ControllerType.HMI) as HmiTarget;
    }

    /// <summary>
    /// Returns the desired Target from project
    /// </summary>
    /// <param name="name">Name of the Target.</param>
    /// <param name="type">Type of the Target.</param>
    /// <returns>Target of a specified type or null if not found.</returns>
    /// <exception cref="ArgumentNullException">Project is null or name of the target is empty.</exception>
    public IDeviceItem getTarget(string name, ControllerType type)
    {
        if (project == null || string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException("project/controllerName in function getTarget");
        }
        // Iterate through all available devices in the project
        foreach (IDevice device in project.Devices)
        {
            // Iterate through all DeviceItem of the device
            foreach (IDeviceItem deviceItem in device.DeviceItems)
            {
                // true if name of target is "", name of device is the same as target or name of target is the same
                if(name == string.Empty || device.Name == name || deviceItem.Name == name)
                {
                    // Check if the DeviceItem is a target of the requested type
                    if (type == ControllerType.HMI && deviceItem is HmiTarget || type == ControllerType.PLC && deviceItem is ControllerTarget)
                    {
                        return deviceItem;
                    }
                }
            }
        }
        // Logs an error and returns null instead of throwing.
        Logger.logError("Target: " + name + " was not found in the project.");
        return null;
    }

    /// <summary>
    /// Enumerates all controller tags in a controller.
    /// </summary>
    /// <param name="controllerTargetName">Name of the controller target.</param>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public void EnumerateAllControllerTags(string controllerTargetName)
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in EnumerateAllControllerTagsInTagTable");
        }
        
        // Iterate through all of the existing tag tables in the system folder of the controller
        EnumerateTagsInTagTables(controllerTarget.ControllerTagFolder.TagTables, "");

        // Iterate through all of the existing user folders in the system folder of the controller
        foreach (ControllerTagUserFolder userFolder in controllerTarget.ControllerTagFolder.Folders)
        {
            // Iterate through all of the existing tag tables in the user folders of the controller
            EnumerateTagsInUserTagFolder(userFolder, "  ");
        }
    }

    /// <summary>
    /// Enumerates all tags in a user tag folder.
    /// </summary>
    /// <param name="folder">User tag folder.</param>
    /// <param name="indentation">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">ControllerTagUserFolder is null.</exception>
    public void EnumerateTagsInUserTagFolder(ControllerTagUserFolder folder, string indentation)
    {
        if(folder == null)
        {
            throw new ArgumentNullException("folder in EnumerateTagsInUserTagFolder");
        }
        // Print the name of the folder
        Logger.log("Tag tables in folder " + folder.Name);

        // Iterate through all existing tag tables
        EnumerateTagsInTagTables(folder.TagTables, indentation);

        // Iterate through all existing user folders
        foreach(ControllerTagUserFolder subfolder in folder.Folders)
        {
            // recursion with bigger indentation
            EnumerateTagsInUserTagFolder(subfolder, indentation + "  ");
        }
    }

    /// <summary>
    /// Enumerates all tags in a tag table.
    /// </summary>
    /// <param name="controllerTagTables">Tag tables.</param>
    /// <param name="indentation">Indentation for the enumeration process.</param>
    /// <exception cref="ArgumentNullException">ControllerTagTableAggregation is null.</exception>
    public void EnumerateTagsInTagTables(ControllerTagTableAggregation controllerTagTables, string indentation)
    {
        if (controllerTagTables == null)
        {
            throw new ArgumentNullException("controllerTagTables in EnumerateTagsInTagTables");
        }
        // Iterate through all existing tag tables
        foreach (ControllerTagTable tagtable in controllerTagTables)
        {
            // Print the name of the tag table
            Logger.log(indentation + "Table:" + tagtable.Name);

            // Iterate through all tags of the tag table
            foreach (ControllerTag tag in tagtable.Tags)
            {
                // Print information about the tags
                printTagDetails(tag, indentation);
            }
        }
    }

    /// <summary>
    /// Prints details about the tag.
    /// </summary>
    /// <param name="tag">Tag.</param>
    /// <param name="indentation">Indentation.</param>
    /// <exception cref="ArgumentNullException">ControllerTag is null.</exception>
    public void printTagDetails(ControllerTag tag, string indentation)
    {
        if(tag == null)
        {
            throw new ArgumentNullException("tag in printTagDetails");
        }
        // The text "\\\\" prints as two backslashes before the comment.
        Logger.log(indentation + tag.Name + "\t" + tag.DataTypeName + "(" + tag.LogicalAddress + ") \\\\" + tag.Comment);
    }

    /// <summary>
    /// Compiles controller software with a specified build option.
    /// </summary>
    /// <param name="controllerTarget">Controller target.</param>
    /// <param name="buildOption">Build option.</param>
    /// <param name="namefilter">Name filter for the blocks to compile.</param>
    /// <param name="detailedInfo">Print out detailed information.</param>
    /// <returns>Number of errors encountered during the compilation.</returns>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public int CompileControllerSoftware(ControllerTarget controllerTarget, BuildOptions buildOption, string namefilter = "*", bool detailedInfo = false)
    {
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in CompileControllerSoftware");
        }
        // Compile the whole software if no filter is given
        if ("*" == namefilter)
        {
            Logger.logInfo("Compile controller software with build option " + buildOption);
            CompilerResult compileResult = controllerTarget.Compile(CompilerOptions.Software, buildOption);
            logCompilerResult(compileResult, detailedInfo);
            return compileResult.ErrorCount;
        }

        IDictionary<IBlock, IBlockAggregation> sclBlocks = new Dictionary<IBlock, IBlockAggregation>();

        // Get blocks from the programblock system folder
        sclBlocks = getBlocksFromProgramblockSystemFolder(controllerTarget.ProgramblockFolder, sclBlocks, namefilter);

        // Compile Blocks
        int totalErrorCount = 0;
        Logger.logInfo("Compile blocks with build option: " + buildOption);
        Logger.logDebug("Namefilter: " + namefilter);
        foreach (KeyValuePair<IBlock, IBlockAggregation> entry in sclBlocks)
        {
            IBlock block = entry.Key;
            // Blocks were already filtered when collected; this repeats the same test.
            if (isMatch(block.Name, namefilter))
            {
                Logger.logInfo("Compile block " + block.Name + " (" + block.ProgrammingLanguage + block.Number + ")");
                CompilerResult compileResult = block.Compile(buildOption);
                logCompilerResult(compileResult, detailedInfo);
                // The return value is the sum of the error counts of each block compiled; it is 0
                // when no block matched.
                totalErrorCount += compileResult.ErrorCount;
            }
        }
        return totalErrorCount;
    }

    /// <summary>
    /// Compiles controller hardware with a specified build option.
    /// </summary>
    /// <param name="controllerTarget">Controller target.</param>
    /// <param name="buildOption">Build option.</param>
    /// <param name="detailedInfo">Print out detailed information.</param>
    /// <returns>Number of errors encountered during the compilation.</returns>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public int CompileControllerHardware(ControllerTarget controllerTarget, BuildOptions buildOption = BuildOptions.None, bool detailedInfo = false)
    {
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in CompileControllerHardware");
        }
        Logger.logInfo("Compile controller hardware with build option: " + buildOption);
        // Use a CompilerService instance of the device to start the compilation
        CompilerResult compileResult = controllerTarget.Compile(CompilerOptions.HWConfiguration, buildOption);
        logCompilerResult(compileResult, detailedInfo);
        return compileResult.ErrorCount;
    }

    /// <summary>
    /// Logs result of a compilation.
    /// </summary>
    /// <param name="compileResult">Compile result.</param>
    /// <param name="detailedInfo">Print out detailed information.</param>
    /// <exception cref="ArgumentNullException">CompilerResult is null.</exception>
    public void logCompilerResult(CompilerResult compileResult, bool detailedInfo)
    {
        if(compileResult == null)
        {
            throw new ArgumentNullException("compileResult in logCompilerResult");
        }
        // The log level follows the worst outcome: errors, then warnings, then a plain info line.
        if (compileResult.ErrorCount > 0)
        {
            Logger.logError(WriteCompilerResult(compileResult, detailedInfo));
        }
        else if (compileResult.WarningCount > 0)
        {
            Logger.logWarning(WriteCompilerResult(compileResult, detailedInfo));
        }
        else
        {
            Logger.logInfo(WriteCompilerResult(compileResult, detailedInfo));
        }
    }

    /// <summary>
    /// Prints the result of a compilation.
    /// </summary>
    /// <param name="result">Result of the compilation.</param>
    /// <param name="detailedInfo">Print out detailed information.</param>
    /// <returns>String containing output with compilation results.</returns>
    /// <exception cref="ArgumentNullException">Result is null.</exception>
    public string WriteCompilerResult(CompilerResult result, bool detailedInfo)
    {
        if(result == null)
        {
            throw new ArgumentNullException("result in WriteCompilerResult");
        }
        String output = "Result: " + result.State + ", " + result.WarningCount + " warnings, " + result.ErrorCount + " errors" + "\n";

        // Print out details for the compilation result
        if (detailedInfo)
        {
            output += RecursivelyWriteMessages(result.Messages);
        }

        return output;
    }

    /// <summary>
    /// Recursively writes messages from CompilerResultMessageAggregation.
    /// </summary>
    /// <param name="messages">Compile result messages.</param>
    /// <param name="indent">Indentation for the enumeration process.</param>
    /// <returns>Output with number of warnings and errors encountered during the compilation.</returns>
    /// <exception cref="ArgumentNullException">CompilerResultMessageAggregation is null.</exception>
    public string RecursivelyWriteMessages(CompilerResultMessageAggregation messages, string indent = "")
    {
        if(messages == null)
        {
            throw new ArgumentNullException("messages in RecursivelyWriteMessages");
        }
        string output = "";
        // Iterate through the messages of the compilation result
        foreach (CompilerResultMessage message in messages)
        {
            // && binds tighter than ||, so a message is shown in three cases: it has a non-empty
            // description and warnings at Normal level or above, it has errors at Quiet level or
            // above, or the level is at least Verbose.
            if(message.Description.Trim() != "" && message.WarningCount > 0 && Logger.getLevel() >= Logger.Level.Normal || message.ErrorCount > 0 && Logger.getLevel() >= Logger.Level.Quiet || Logger.getLevel() >= Logger.Level.Verbose)
            {
                output += indent;
                if (!(string.IsNullOrEmpty(message.Path)))
                {
                    output += message.Path + ": ";
                }
                output += message.State + " (" + message.WarningCount + " warnings, " + message.ErrorCount + " errors): " + message.Description + " [compiled at " + message.DateTime + "]\n";
            }
            // Child messages are always visited, even when their parent was filtered out, so
            // nested errors still appear. Each level adds one space of indentation.
            output += RecursivelyWriteMessages(message.Messages, indent + " ");
        }
        return output;
    }

    /// <summary>
    /// Saves the project.
    /// </summary>
    /// <exception cref="ArgumentNullException">Project is null.</exception>
    public void SaveProject()
    {
        Logger.logInfo("Saving project...");
        if(project == null)
        {
            throw new ArgumentNullException("project in SaveProject");
        }
        project.Save();
        Logger.logInfo("Project saved");
    }

    /// <summary>
    /// Closes the project.
    /// </summary>
    /// <exception cref="ArgumentNullException">Project is null.</exception>
    public void CloseProject()
    {
        Logger.logInfo("Closing project...");
        if(project == null)
        {
            throw new ArgumentNullException("project in CloseProject");
        }
        project.Close();
        project = null;
        Logger.logInfo("Project closed.");
	}

    /// <summary>
    /// Creates a new subnet for a parent node.
    /// </summary>
    /// <param name="node">Node of the device.</param>
    /// <param name="nameOfSubnet">Name of the subnet.</param>
    /// <returns>Subnet object.</returns>
    /// <exception cref="ArgumentNullException">Node or name of the subnet is empty.</exception>
    public Subnet CreateNewSubnet(Siemens.Engineering.HW.Node node, string nameOfSubnet)
    {
        if(node == null || string.IsNullOrEmpty(nameOfSubnet))
        {
            throw new ArgumentNullException("node/nameOfSubnet in createNewSubnet");
        }
        // Create a new subnet with a name
        Siemens.Engineering.HW.Subnet subnetObject = node.AddSubnet(nameOfSubnet);

        Logger.logInfo("Added subnet " + nameOfSubnet + " to the project.");

        return subnetObject;
    }

    /// <summary>
    /// Assigns a node to an existing subnet.
    /// </summary>
    /// <param name="node">Node to assign to a subnet.</param>
    /// <param name="subnet">Subnet to assign node to.</param>
    /// <exception cref="ArgumentNullException">Node or subnet is null.</exception>
    public Subnet AssignSubnetToNode(Siemens.Engineering.HW.Node node, Subnet subnet)
    {
        if(node == null || subnet == null)
        {
            throw new ArgumentNullException("node/subnet in AssignSubnetToNode");
        }

        // Assign node representing the devicename to the PROFINET subnet via node
        node.AssignToSubnet(subnet);

        return subnet;
    }

    /// <summary>
    /// Creates a new master system for a DP interface of a given parent type.
    /// </summary>
    /// <param name="masterSystemName">Name of the master system.</param>
    /// <param name="dpInterface">DP interface.</param>
    /// <param name="parentObjectType">Parent object type.</param>
    /// <returns>Master system.</returns>
    /// <exception cref="ArgumentNullException">Name of the master system or DP interface is empty or null</exception>
    /// <exception cref="Exception">Invalid parentObjectType</exception>
    public Mastersystem CreateNewMasterSystem(string masterSystemName, IDeviceItem dpInterface, Type parentObjectType)
    {
        if(dpInterface == null || string.IsNullOrEmpty(masterSystemName))
        {
            throw new ArgumentNullException("dpInterface/masterSystemName in CreateNewMasterSystem");
        }
        Mastersystem msObject = null;
        // Create master system and assign it to the parent DPInterface
        if(parentObjectType == typeof(DeviceItem))
        {
            msObject = ((DeviceItem)dpInterface).AddMastersystem(masterSystemName);
        }
        else if(parentObjectType == typeof(InternalDeviceItem))
        {
            msObject = ((InternalDeviceItem)dpInterface).AddMastersystem(masterSystemName);
        }
        else if(parentObjectType == typeof(NonProgrammableTarget))
        {
            msObject = ((NonProgrammableTarget)dpInterface).AddMastersystem(masterSystemName);
        }
        else
        {
            // Any other Type value is rejected before anything is added.
            throw new Exception("CreateNewMasterSystem: Invalid type provided.");
        }
        Logger.logInfo("Created mastersystem " + masterSystemName + " in the dpInterface: " + dpInterface.Name);
        
        return msObject;
    }

    public void AssignMastersystemToDevice(Device device, Mastersystem mastersystem)
    {
    }

    /// <summary>
    /// Returns subnet information.
    /// </summary>
    /// <param name="subnet">Subnet to return the information from.</param>
    /// <returns>Subnet name.</returns>
    /// <exception cref="ArgumentNullException">Subnet is null.</exception>
    public string GetSubnetInformation(Subnet subnet)
    {
        if(subnet == null)
        {
            throw new ArgumentNullException("subnet in GetSubnetInformation");
        }
        return subnet.Name;
    }

    /// <summary>
    /// Reads the address attributes of a node.
    /// </summary>
    /// <param name="node">Node to read the attributes from.</param>
    /// <exception cref="ArgumentNullException">Node is null.</exception>
    public void GetAddressInformation(Node node)
    {
        if(node == null)
        {
            throw new ArgumentNullException("node in GetAddressInformation");
        }
        // _PUBLIC_NetworkAddress - MAC address
        node.GetAttribute("_PUBLIC_NetworkAddress");
        // _PUBLIC_DeviceNumber - station number
        int stationNumber = (int)node.GetAttribute("_PUBLIC_DeviceNumber");
        // _PUBLIC_NetworkAddress – IP address   
        node.GetAttribute("_PUBLIC_NetworkAddress");
        // _PUBLIC_SubnetMask – subnet mask
        node.GetAttribute("_PUBLIC_SubnetMask");
        // _PUBLIC_RouterAddress – router address
        node.GetAttribute("_PUBLIC_RouterAddress");
        // _PUBLIC_DhcpClientID – DHCP client ID
        node.GetAttribute("_PUBLIC_DhcpClientID");
    }

    /// <summary>
    /// Reads station address information.
    /// </summary>
    /// <param name="deviceItem">Device item.</param>
    /// <exception cref="ArgumentNullException">Device is null.</exception>
    private void GetStationAddressInformation(IDeviceItem deviceItem)
    {
        if(deviceItem == null)
        {
            throw new ArgumentNullException("deviceItem in GetStationAddressInformation");
        }
        // Iterate through all addresses of a station
        foreach (AddressObject address in deviceItem.Addresses)
        {
            // Read address information
            // IoType - Desired access (Input/Output/Others)
            var type = address.IoType;
            // StartAddress
            int startAddress = address.StartAddress;
            // Length
            int length = address.Length;
            // Is address a bit address 
            bool isBitAddress = address.BitAddress;
        }
    }

    /// <summary>
    /// Returns Programblock folder of a controller.
    /// </summary>
    /// <param name="controllerTarget">Controller target.</param>
    /// <returns>Programblock system folder of the PLC.</returns>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public ProgramblockSystemFolder GetProgramblockFolderofPLC(ControllerTarget controllerTarget)
    {
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in GetProgramblockFolderofPLC");
        }
        return controllerTarget.ProgramblockFolder;
    }

    /// <summary>
    /// Enumerates all block folders and subfolders.
    /// </summary>
    /// <param name="controllerTarget">Programblock folder to enumerate.</param>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public void EnumerateAllBlockFoldersAndSubfolders(ControllerTarget controllerTarget)
    {
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in EnumerateAllBlockFoldersAndSubfolders");
        }
        // Iterate through user folders of the controller
        foreach (ProgramblockUserFolder programblockUserFolder in controllerTarget.ProgramblockFolder.Folders)
        {
            EnumerateBlockUserFolders(programblockUserFolder);
        }
    }

    // Recursive sequence to get the folder names and subfolders

    /// <summary>
    /// Enumerates all block user folders.
    /// </summary>
    /// <param name="programblockUserFolder">ProgramblockUserFolder to enumerate.</param>
    /// <exception cref="ArgumentNullException">ProgramblockUserFolder is null.</exception>
    public void EnumerateBlockUserFolders(ProgramblockUserFolder programblockUserFolder)
    {
        if(programblockUserFolder == null)
        {
            throw new ArgumentNullException("programmblockUserFolder in EnumerateBlockUserFolders");
        }
        // Iterate through existing user folders
        foreach (ProgramblockUserFolder programblockUserSubfolder in programblockUserFolder.Folders)
        {
            // Recursive call of the function - folder in folder ...
            EnumerateBlockUserFolders(programblockUserSubfolder);
        }
    }

    /// <summary>
    /// Enumerates all blocks in a folder.
    /// </summary>
    /// <param name="controllerTarget">Programblock folder to enumerate.</param>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public void EnumerateAllBlocks(ControllerTarget controllerTarget)
    {
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in EnumerateAllBlocks");
        }
        // Get information about all blocks in the programblock folder of the controller
        foreach (IBlock programblock in controllerTarget.ProgramblockFolder.Blocks)
        {
        }
    }

    /// <summary>
    /// Returns information about a programblock.
    /// </summary>
    /// <param name="block">Programblock to return information from.</param>
    /// <returns>Information about the programblock.</returns>
    /// <exception cref="ArgumentNullException">Block is null.</exception>
    public string GetProgrammblockInformation(IBlock block)
    {
        if (block == null)
        {
            throw new ArgumentNullException("block in GetProgrammblockInformation");
        }

        // Builds one line per property, separated by "\n".
        return "Compiled date: " + block.CompileDate +
               "\nModified date: " + block.ModifiedDate +
               "\nisConsistent: " + block.IsConsistent +
               "\nType: " + block.Type +
               "\nNumber: " + block.Number +
               "\nName: " + block.Name +
               "\nLanguage: " + block.ProgrammingLanguage +
               "\nAuthor: " + block.HeaderAuthor +
               "\nFamily: " + block.HeaderFamily +
               "\nTitle: " + block.HeaderName +
               "\nVersion: " + block.HeaderVersion;
    }

    /// <summary>
    /// Deletes a block from the ControllerTarget.
    /// </summary>
    /// <param name="controllerTarget">Controller target.</param>
    /// <param name="block">Block to delete.</param>
    /// <exception cref="ArgumentNullException">ControllerTarget or block is null.</exception>
	public void DeleteBlocks(ControllerTarget controllerTarget, IBlock block)
    {
		if(controllerTarget == null || block == null)
        {
			throw new ArgumentNullException("controllerTarget/block in DeleteBlocks");
        }
		// Deletes from the top-level block collection of the programblock folder.
		controllerTarget.ProgramblockFolder.Blocks.Delete(block);
	}

	/// <summary>
	/// Generates sources from the blocks of a controller target into an output directory.
	/// </summary>
	/// <param name="controllerTargetName">Name of the controller target.</param>
	/// <param name="outputDir">Path to the output directory.</param>
	/// <param name="namefilter">Name filter for the blocks.</param>
	/// <param name="overwrite">Overwrite existing files.</param>
	/// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
	public void GenerateSourceControllerTarget(string controllerTargetName, string outputDir, string namefilter, bool overwrite)
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);

        if(controllerTarget == null)
        {
            throw new ArgumentNullException("controllerTarget in GenerateSourceControllerTarget");
        }
        Logger.logInfo("Generating SCL-source...");
        Logger.logInfo("Path to the output directory: " + outputDir);
        Logger.logInfo("Namefilter for blocks: " + namefilter);
        Logger.logInfo("Overwrite files: " + (overwrite ? "yes" : "no"));

        IDictionary<IBlock, IBlockAggregation> sclBlocks = new Dictionary<IBlock, IBlockAggregation>();

        // Get blocks from the programblock system folder
        sclBlocks = getBlocksFromProgramblockSystemFolder(controllerTarget.ProgramblockFolder, sclBlocks, namefilter, new ProgrammingLanguage[] { ProgrammingLanguage.SCL, ProgrammingLanguage.DB });
        foreach (KeyValuePair<IBlock, IBlockAggregation> entry in sclBlocks)
        {
            IBlock block = entry.Key;
            // check if know-how is activated
            if (!block.IsKnowHowProtected)
            {
                Logger.logDebug("Generating SCL source for block: " + block.Name + " (" + block.ProgrammingLanguage + block.Number + ")");
                // The file name is the block name plus its language, for example "Motor.SCL" or
                // "Data.DB". Blocks with the same name in different folders map to the same file.
                string target_path = outputDir + "\\" + block.Name + "." + block.ProgrammingLanguage;
                // Existing files are kept unless overwrite is set. With overwrite they are deleted
                // first, so the generator writes into a free path.
                if (System.IO.File.Exists(target_path) && !overwrite)
                {
                    Logger.logInfo("File: " + target_path + " exists and will not be overwritten. (Use --overwrite flag)");
                    continue;
                }
                else if (System.IO.File.Exists(target_path))
                {
                    Logger.logInfo("File: " + target_path + " exists and will be overwritten.");
                    System.IO.File.Delete(target_path);
                }
                try
                {
                    // One block per call, so each block gets its own file. A failure is logged and
                    // the loop moves on to the next block.
                    controllerTarget.ProgramblockFolder.GenerateSourceFromBlocks(System.Linq.Enumerable.ToList(new[] { block }), target_path);
                    Logger.logInfo("Sources from " + block.Name + " generated to: " + target_path);
                }
                catch (Exception e)
                {
                    Logger.logError("Exception exporting: " + block.Name + ":" + e.Message);
                }
            }
            else
            {
                Logger.logWarning("Block: " + block.Name + "(" + block.ProgrammingLanguage + block.Number + ") is know-how protected. Source will not be generated for this block.");
            }
        }
        Logger.logDebug("Generating SCL-source done.");
    }

    //-------------------------------------------------------------------------
	// Functions to add programblocks through different ProgrammingLanguage types
	//-------------------------------------------------------------------------
	private IDictionary<IBlock, IBlockAggregation> addBlocks(IBlockAggregation blocks, string namefilter, IDictionary<IBlock, IBlockAggregation> sclBlocks, ProgrammingLanguage[] programmingLanguage = null)
    {
        // Iterate through existing blocks
        foreach (IBlock programmblock in blocks)
        {
            // A null language list means every language is accepted.
            if (programmingLanguage == null || programmingLanguage.Contains(programmblock.ProgrammingLanguage))
            {
                // Check if name of block is matching to namefilter
                if (isMatch(programmblock.Name, namefilter))
                {
                    // Dictionary.Add throws on a duplicate key. Each block is reached once through
                    // the folder tree, so a block is added once per collection pass. The value
                    // records the aggregation that owns the block, for later import or delete.
                    sclBlocks.Add(programmblock, blocks);
                }
            }
        }
        return sclBlocks;
    }

    //-------------------------------------------------------------------------
	// Functions to get programblocks through the ProgrammingLanguage types
	//-------------------------------------------------------------------------
	public IDictionary<IBlock, IBlockAggregation> getBlocksFromProgramblockSystemFolder(ProgramblockSystemFolder folder, IDictionary<IBlock, IBlockAggregation> sclBlocks, string namefilter, ProgrammingLanguage[] programmingLanguage = null)
    {
        // Add blocks of the folder
        sclBlocks = addBlocks(folder.Blocks, namefilter, sclBlocks, programmingLanguage: programmingLanguage);
        // Check if system folder is existing
        if (folder.SystemFolder != null)
        {
            // Iterate through system folders
            foreach (SystemblockComponentFolder subfolder in folder.SystemFolder.Folders)
            {
                // Add blocks of the subfolder
                sclBlocks = getBlocksFromSystemblockComponentFolder(subfolder, sclBlocks, namefilter, programmingLanguage: programmingLanguage);
            }
        }
        // Iterate through userfolders
        foreach (ProgramblockUserFolder subfolder in folder.Folders)
        {
            // Add blocks of the subfolder
            sclBlocks = getBlocksFromProgramblockUserFolder(subfolder, sclBlocks, namefilter, programmingLanguage: programmingLanguage);
        }
        return sclBlocks;
    }

    public IDictionary<IBlock, IBlockAggregation> getBlocksFromProgramblockUserFolder(ProgramblockUserFolder folder, IDictionary<IBlock, IBlockAggregation> sclBlocks, string namefilter, ProgrammingLanguage[] programmingLanguage)
    {
        // Add blocks of the folder
        sclBlocks = addBlocks(folder.Blocks, namefilter, sclBlocks, programmingLanguage: programmingLanguage);
        // Iterate through userfolders
        foreach (ProgramblockUserFolder subfolder in folder.Folders)
        {
            // Add blocks of the subfolder
            sclBlocks = getBlocksFromProgramblockUserFolder(subfolder, sclBlocks, namefilter, programmingLanguage: programmingLanguage);
        }
        return sclBlocks;
    }

    /// <summary>
    /// Gets blocks from a SystemblockComponentFolder and its subfolders.
    /// </summary>
    /// <param name="folder">Folder to scan.</param>
    /// <param name="sclBlocks">Collected blocks.</param>
    /// <param name="namefilter">Name filter for the blocks.</param>
    /// <param name="programmingLanguage">Programming languages to include, or null for all.</param>
    /// <returns>Collected blocks.</returns>
    public IDictionary<IBlock, IBlockAggregation> getBlocksFromSystemblockComponentFolder(SystemblockComponentFolder folder, IDictionary<IBlock, IBlockAggregation> sclBlocks, string namefilter, ProgrammingLanguage[] programmingLanguage)
    {
        // Add blocks of the folder
        sclBlocks = addBlocks(folder.Blocks, namefilter, sclBlocks, programmingLanguage: programmingLanguage); 
        // Iterate through userfolders
        foreach (SystemblockComponentFolder subfolder in folder.Folders)
        {
            // Add blocks of the subfolder
            sclBlocks = getBlocksFromSystemblockComponentFolder(subfolder, sclBlocks, namefilter, programmingLanguage: programmingLanguage);
        }
        return sclBlocks;
    }

    /// <summary>
    /// Copies every master copy of the global library into the project library, under the same
    /// folder names; a same-named master copy in the project library is replaced.
    /// </summary>
    /// <param name="globalLibrary">Global library to copy from.</param>
    public void copyFromGlobalLibraryToProject(GlobalLibrary globalLibrary)
    {
        copyMasterCopyFolder(globalLibrary.MasterCopyFolder, OpenProjectLibrary().MasterCopyFolder);
    }

    private void copyMasterCopyFolder(MasterCopyFolder source, MasterCopyFolder target)
    {
        foreach (MasterCopy masterCopy in source.MasterCopies)
        {
            MasterCopy existing = target.MasterCopies.Find(masterCopy.Name);
            if (existing != null)
            {
                existing.Delete();
            }
            target.MasterCopies.CreateFrom(masterCopy);
            Logger.logInfo("Master copy " + masterCopy.Name + " copied to the project library.");
        }
        foreach (MasterCopyFolder subfolder in source.Folders)
        {
            copyMasterCopyFolder(subfolder, target.Folders.Find(subfolder.Name) ?? target.Folders.Create(subfolder.Name));
        }
    }

    /// <summary>
    /// Checks naming pattern for exporting.
    /// </summary>
    /// <param name="str">Input string.</param>
    /// <param name="namefilter">Name pattern to check.</param>
    /// <returns>True if the string matches one of the patterns.</returns>
    public bool isMatch(string str, string namefilter)
    {
        // The name matches if any alternative matches. An empty filter string yields one empty
        // alternative.
        foreach (string filter in namefilter.Split('|'))
        {
            // Each '|'-separated part of the filter is escaped, then '*' becomes ".*" and '?'
            // becomes "."; the result is anchored with ^ and $, so the whole name must match,
            // ignoring case. For example, the filter "FB_*|Main" matches "fb_motor" and "MAIN",
            // but not "OB_Main". An empty part matches only an empty name.
            if (Regex.IsMatch(str, "^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Exports a Device to a given path.
    /// </summary>
    /// <param name="deviceName">Name of the device.</param>
    /// <param name="path">Location where to export a device.</param>
    /// <param name="exportOptions">Export options.</param>
    /// <exception cref="ArgumentNullException">Project or path is null or path is empty</exception>
    public void ExportDevice(string deviceName, string path, ExportOptions exportOptions)
    {
        // Find searches only the project's device collection. The export goes to a subpath named
        // after the device.
        Device device = project.Devices.Find(deviceName);
        // ExportOptions.None is rejected together with a missing device or path.
        if(device == null || string.IsNullOrEmpty(path) || exportOptions == ExportOptions.None)
        {
            throw new ArgumentNullException("device/path in ExportDevice");
        }
        device.Export(path + "\\" + device.Name, exportOptions);
    }

    /// <summary>
    /// Imports a device from a given path.
    /// </summary>
    /// <param name="project">Project to import a device into.</param>
    /// <param name="path">Location where to import a device from.</param>
    /// <param name="importOptions">Export options.</param>
    /// <exception cref="ArgumentNullException">Project or path is null or path is empty</exception>
    public void ImportDevice(Project project, string path, ImportOptions importOptions)
    {
        if(project == null || string.IsNullOrEmpty(path) || importOptions == ImportOptions.None)
        {
            throw new ArgumentNullException("project/path in ImportDevice");
        }
    }

    /// <summary>
    /// Export blocks from given path.
    /// </summary>
    /// <param name="controllerTargetName">Name of the controller target.</param>
    /// <param name="outputDir">Path to the output directory.</param>
    /// <param name="exportOptions">Export options.</param>
    /// <param name="overwrite">Overwrite existing files.</param>
    /// <param name="namefilter">Name filter for the blocks.</param>
    /// <exception cref="ArgumentNullException">ControllerTarget is null.</exception>
    public void exportBlocks(string controllerTargetName, String outputDir, ExportOptions exportOptions, bool overwrite = false, string namefilter = "*")
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);
		if (controllerTarget == null)
        {
			throw new ArgumentNullException("controllerTarget in ExportBlocksControllerTarget");
		}

		// Unlike source generation, block export requires the output directory to exist already.
		if (!Directory.Exists(outputDir))
		{
			throw new Exception("Directory " + outputDir + " doesn't exist!");
		}
        Logger.logInfo("Exporting blocks to XML files.");
        Logger.logInfo("Output directory: " + outputDir);
        Logger.logInfo("Namefilter for blocks: " + namefilter);
        Logger.logInfo("Overwrite files: " + (overwrite ? "yes" : "no"));

        IDictionary<IBlock, IBlockAggregation> sclBlocks = new Dictionary<IBlock, IBlockAggregation>();

        // Get blocks from the programblock system folder
        sclBlocks = getBlocksFromProgramblockSystemFolder(controllerTarget.ProgramblockFolder, sclBlocks, namefilter);
        
        // Iterate through existing blocks
        foreach (KeyValuePair<IBlock, IBlockAggregation> entry in sclBlocks)
        {
            IBlock programmblock = entry.Key;
                Logger.logDebug("Exporting block: '" +  programmblock.Name + "'");
                // One XML file per block, named after the block; blocks with the same name
                // overwrite or skip each other.
                String outputFile = outputDir + "\\" + programmblock.Name + ".xml";
                if (System.IO.File.Exists(outputFile) && !overwrite)
                {
                    Logger.logInfo("File: " + outputFile + " exists and will not be overwritten. (Use --overwrite)");
                    continue;
                }
                else if (System.IO.File.Exists(outputFile))
                {
                    Logger.logInfo("File: " + outputFile + " exists and will be overwritten.");
                    System.IO.File.Delete(outputFile);
                }
                // A failed export is logged and does not stop the remaining blocks.
                try
                {
                    // Export programblocks
                    programmblock.Export(outputFile, exportOptions);
                    Logger.logInfo("Block " + programmblock.Name + " successfully exported to: " + outputFile);
                }
                catch(Exception e)
                {
                    Logger.logError("Exception exporting: " + programmblock.Name + ":" + e.Message);
                }
        }
		Logger.logDebug("Export finished.");
	}

    /// <summary>
    /// Exports a user defined data type to a specified path.
    /// </summary>
    /// <param name="udt">User defined datatype.</param>
    /// <param name="path">Path to the UDT.</param>
    /// <param name="exportOptions">Export options.</param>
    /// <exception cref="ArgumentNullException">UDT is null or path is null or path is empty</exception>
    public void ExportUserDefinedDataType(ControllerDatatype udt, string path, ExportOptions exportOptions)
    {
        if(udt == null || string.IsNullOrEmpty(path) || exportOptions == ExportOptions.None)
        {
            throw new ArgumentNullException("ExportUserDefinedDataType: Invalid parameter.");
        }
        udt.Export(path, exportOptions);
    }

    //-------------------------------------------------------------------------
    // Start without user interface for import function as the ImportOptions.None causes an exception
    //-------------------------------------------------------------------------
    /// <summary>
    /// Imports system blocks from a specified path.
    /// </summary>
    /// <param name="controllerTargetName">Name of the controller target.</param>
    /// <param name="path">Path to the source directory.</param>
    /// <param name="fileFilter">File filter for the files to import.</param>
    /// <param name="importOptions">Import options.</param>
    /// <exception cref="ArgumentNullException">Controller target or path is null or path is empty.</exception>
    public void ImportSystemBlocks(string controllerTargetName, string path, string fileFilter, ImportOptions importOptions)
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);

        if (controllerTarget == null || string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException("ImportSystemBlocks: Invalid parameter.");
        }

        var programmblockSystemFolder = controllerTarget.ProgramblockFolder;
		Logger.logInfo("Importing to: " + controllerTargetName);
		Logger.logInfo("Source directory: " + path);
		Logger.logInfo("Import options: " + importOptions.ToString());
        int filesImported = 0;
        HashSet<string> filesSeen = new HashSet<string>();
		// Each '|'-separated part is a Directory.GetFiles pattern such as "*.xml". A file matching
		// two parts is imported once.
		foreach (string filefilter in fileFilter.Split('|'))
		{
			Logger.logInfo("Filefilter: " + fileFilter);
			foreach (string file in System.IO.Directory.GetFiles(path, filefilter))
            {
                if (!filesSeen.Add(file))
                {
                    continue;
                }
				// Every file goes into the top-level block collection, whatever folder it came
				// from. An import exception stops the whole loop.
				programmblockSystemFolder.Blocks.Import(file, importOptions);
				Logger.logInfo("Imported file: " + file);
                ++filesImported;
			}
		}
		// Zero imports only produce a warning, not an error.
		if (filesImported == 0)
		{
			Logger.logWarning("No files were imported (wrong path or filter?)");
		}
		else
        {
			Logger.logInfo("Imported " + filesImported + " files.");
		}
	}
    //-------------------------------------------------------------------------

    /// <summary>
    /// Imports a user data type from a specified path.
    /// </summary>
    /// <param name="controllerTarget">Controller target.</param>
    /// <param name="path">Path to the user data type.</param>
    /// <param name="importOptions">Import options.</param>
    /// <exception cref="ArgumentNullException">Controller target or path is null or path is empty.</exception>
    public void ImportUserDataType(ControllerTarget controllerTarget, string path, ImportOptions importOptions)
    {
        if(controllerTarget == null || string.IsNullOrEmpty(path) || importOptions == ImportOptions.None)
        {
            throw new ArgumentNullException("ImportUserDataType: Invalid parameter.");
        }
        controllerTarget.ControllerDatatypeFolder.Datatypes.Import(path, importOptions);
    }

    /// <summary>
    /// Exports all tags of a controller target.
    /// </summary>
    /// <param name="controllerTargetName">Name of the controller target.</param>
    /// <param name="path">Path to the output directory.</param>
    /// <param name="exportOptions">Export options.</param>
    /// <param name="namefilter">Name filter for the tables.</param>
    /// <param name="overwrite">Overwrite existing files.</param>
    /// <exception cref="ArgumentNullException">Controller target or path is null or path is empty or export options are not set.</exception>
    public void ExportControllerTagTables(string controllerTargetName, string path, string exportOptions, string namefilter, bool overwrite = false)
    {
        // Unrecognized option text keeps the default, which combines WithDefaults and
        // WithReadOnly. Matching ignores case.
        ExportOptions eo = ExportOptions.WithDefaults | ExportOptions.WithReadOnly;
        if (exportOptions.ToLower() == "none")
        {
            eo = ExportOptions.None;
        }
        else if (exportOptions.ToLower() == "withdefaults")
        {
            eo = ExportOptions.WithDefaults;
        }
        else if (exportOptions.ToLower() == "withreadonly")
        {
            eo = ExportOptions.WithReadOnly;
        }

        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);

        // "none" is rejected here, so an export always carries at least one option flag.
        if(controllerTarget == null || string.IsNullOrEmpty(path) || eo == ExportOptions.None)
        {
            throw new ArgumentNullException("ExportAllTagTables: Invalid parameter.");
        }
        Logger.logInfo("Export tag tables of controller: " + controllerTargetName);
        Logger.logInfo("Path to the output directory: " + path);
        Logger.logInfo("Namefilter for tables: " + namefilter);
        Logger.logInfo("Export options: " + exportOptions.ToString());
        Logger.logInfo("Overwrite files: " + (overwrite ? "yes" : "no"));

        // Iterate through top level tags folder
        IList<ControllerTagTable> tagTables = new List<ControllerTagTable>();

        // Get tag tables from the controller tag system folder
        tagTables = getTagTablesFromControllerTagSystemFolder(controllerTarget.ControllerTagFolder, tagTables, namefilter);
        
        // Iterate through existing tables
        foreach (ControllerTagTable tagtable in tagTables)
        {
                // Tables from different folders that share a name map to the same file.
                String outputFile = path + "\\" + tagtable.Name + ".xml";
                Logger.logDebug("Export table " + tagtable.Name + " to " + outputFile);
                // Existing files are kept unless overwrite is set; otherwise they are deleted
                // before export.
                if (System.IO.File.Exists(outputFile) && !overwrite)
                {
                    Logger.logInfo("File: " + outputFile + " exists and will not be overwritten. (Use --overwrite)");
                    continue;
                }
                else if (System.IO.File.Exists(outputFile))
                {
                    Logger.logInfo("File: " + outputFile + " exists and will be overwritten.");
                    System.IO.File.Delete(outputFile);
                }
                try
                {
                    // Export tag tables
                    tagtable.Export(outputFile, eo);
                    Logger.logInfo("Table " + tagtable.Name + " successfully exported to: " + outputFile);
                }
                catch (Exception e)
                {
                    Logger.logError("Exception exporting: " + tagtable.Name + ":" + e.Message);
                }
        }
    }

    /// <summary>
    /// Gets Tag tables from ControllerTagSystemFolder
    /// </summary>
    /// <param name="folder">Folder to scan.</param>
    /// <param name="tagTables">Collected tag tables.</param>
    /// <param name="namefilter">Name filter for the tables.</param>
    /// <returns>Collected tag tables.</returns>
    public IList<ControllerTagTable> getTagTablesFromControllerTagSystemFolder(ControllerTagSystemFolder folder, IList<ControllerTagTable> tagTables, string namefilter)
    {
        Logger.logDebug("Scanning ControllerTagSystemFolder for tables...");
        // Add tables of the folder
        tagTables = addTables(folder.TagTables, namefilter, tagTables);
        // Iterate through userfolders
        foreach (ControllerTagUserFolder subfolder in folder.Folders)
        {
            // Add tables of the subfolder
            tagTables = getTagTablesFromProgramblockUserFolder(subfolder, tagTables, namefilter);
        }
        return tagTables;
    }
    
    /// <summary>
    /// Gets Tag tables from ControllerTagUserFolder
    /// </summary>
    /// <param name="folder">Folder to scan.</param>
    /// <param name="tagTables">Collected tag tables.</param>
    /// <param name="namefilter">Name filter for the tables.</param>
    /// <returns>Collected tag tables.</returns>
    public IList<ControllerTagTable> getTagTablesFromProgramblockUserFolder(ControllerTagUserFolder folder, IList<ControllerTagTable> tagTables, string namefilter)
    {
        Logger.logDebug("Scanning ControllerTagUserFolder " + folder.Name + " for tables...");
        // Add tables of the folder
        tagTables = addTables(folder.TagTables, namefilter, tagTables);
        // Iterate through userfolders
        foreach (ControllerTagUserFolder subfolder in folder.Folders)
        {
            // Add tables of the subfolder
            tagTables = getTagTablesFromProgramblockUserFolder(subfolder, tagTables, namefilter);
        }
        return tagTables;
    }

    //-------------------------------------------------------------------------
    // Function to add tag tables matching the name filter
    //-------------------------------------------------------------------------
    private IList<ControllerTagTable> addTables(ControllerTagTableAggregation tables, string namefilter, IList<ControllerTagTable> tagTables)
    {
        // Iterate through existing tables
        foreach (ControllerTagTable tagtable in tables)
        {
            // Check if name of table is matching to namefilter
            if ( isMatch(tagtable.Name, namefilter))
            {
                // Tables are appended in folder-walk order: system folder tables first, then each
                // user folder depth-first.
                tagTables.Add(tagtable);
            }
        }
        return tagTables;
    }
    //-------------------------------------------------------------------------


    /// <summary>
    /// Imports tag tables from a specified path.
    /// </summary>
    /// <param name="controllerTargetName">Name of the controller target.</param>
    /// <param name="inputDir">Path to the tag tables.</param>
    /// <param name="importOptions">Import options.</param>
    /// <param name="fileFilter">File filter for the files to import.</param>
    /// <exception cref="ArgumentNullException">Controller target or path is null or path is empty or import options are not set.</exception>
    public void ImportTagTable(string controllerTargetName, string inputDir, ImportOptions importOptions, string fileFilter)
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);
		Logger.logInfo("Importing to: " + controllerTargetName);
		Logger.logInfo("Input dir: " + inputDir);
		Logger.logInfo("Import options: " + importOptions.ToString());
		// The values are logged before validation, so invalid input still appears in the log.
		if (controllerTarget == null || string.IsNullOrEmpty(inputDir) || importOptions == ImportOptions.None)
        {
            throw new ArgumentNullException("ImportTagTable: Invalid parameter.");
        }

        // Imports tag tables
        int tabelsImported = 0;
        HashSet<string> filesSeen = new HashSet<string>();
		foreach (string filefilter in fileFilter.Split('|'))
		{
			Logger.logInfo("Filefilter: " + fileFilter);
			foreach (string file in System.IO.Directory.GetFiles(inputDir, filefilter))
			{
                // A file matching two parts of the filter is imported once.
                if (!filesSeen.Add(file))
                {
                    continue;
                }
                // Every table is imported into the top-level tag folder.
                controllerTarget.ControllerTagFolder.TagTables.Import(file, importOptions);
                Logger.logInfo("Imported tag table " + file);
                ++tabelsImported;
			}
		}
		// Zero imports only produce a warning.
		if (tabelsImported == 0)
		{
			Logger.logWarning("No tables were imported (wrong path or filter?)");
		}
		else
		{
			Logger.logInfo("Import finished.");
		}
	}

    /// <summary>
    /// Exports a tag to a given path.
    /// </summary>
    /// <param name="tag">Tag to be exported.</param>
    /// <param name="path">Path to the tag.</param>
    /// <param name="exportOptions">Export options.</param>
    /// <exception cref="ArgumentNullException">Tag is null or path is null or path is empty or export options are not set.</exception>
    public void ExportTag(ControllerTag tag, string path, ExportOptions exportOptions)
    {
        if(tag == null || string.IsNullOrEmpty(path) || exportOptions == ExportOptions.None)
        {
            throw new ArgumentNullException("ExportTag: Invalid parameter.");
        }
        // The path must be the full file path, not a directory.
        tag.Export(path, exportOptions);    // path = Complete pathname
    }

    /// <summary>
    /// Exports a user constant of a controller target to the given path.
    /// </summary>
    /// <param name="controllerConstant">Constant to export.</param>
    /// <param name="path">Path of the output file.</param>
    /// <param name="exportOptions">Export options.</param>
    /// <exception cref="ArgumentNullException">ControllerConstant is null or path is null or path is empty or export options are not set.</exception>
    public void ExportUserConstant(ControllerConstant controllerConstant, string path, ExportOptions exportOptions)
    {
        if(controllerConstant == null || string.IsNullOrEmpty(path) || exportOptions == ExportOptions.None)
        {
            throw new ArgumentNullException("ExportUserConstant: Invalid parameter.");
        }
        controllerConstant.Export(path, exportOptions);
    }

	/// <summary>
	/// Imports source files into the external sources of the controller target.
	/// </summary>
	/// <param name="controllerTargetName">Name of the controller target.</param>
	/// <param name="inputdir">Path to sources.</param>
	/// <param name="fileFilter">File filter for the files to import.</param>
	/// <exception cref="ArgumentNullException">Controller target is null</exception>
	public void ImportAndGenerateSourceControllerTarget(String controllerTargetName, String inputdir, string fileFilter)
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("Invalid parameter.");
        }

        Logger.logDebug("Importing SCL-source...");

        HashSet<string> filesSeen = new HashSet<string>();
        foreach ( string filefilter in fileFilter.Split('|') )
        {
            foreach (string file in System.IO.Directory.GetFiles(inputdir, filefilter))
            {
                // A file matching two parts of the filter is imported once.
                if (!filesSeen.Add(file))
                {
                    continue;
                }
                try
                {
                    Logger.logDebug("Importing: '" + file);
                    // The external source is named after the file with its extension, as in
                    // ImportSourceControllerTarget and the order file.
                    controllerTarget.ExternalSourceFolder.ExternalSources.CreateFromFile(System.IO.Path.GetFileName(file), file);

                    Logger.logDebug("Generating sources: '" + file);
                }
                catch (Exception e)
                {
                    Logger.logError(e.Message);
                    Logger.logDebug(e.ToString());
                }
            }
        }
    }

	//Import sources without compilation
	public void ImportSourceControllerTarget(String controllerTargetName, String inputdir, string fileFilter, bool overwrite)
	{
		ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);
		if (controllerTarget == null)
		{
			throw new ArgumentNullException("Invalid parameter.");
		}
		Logger.logInfo("Source directory: " + inputdir);
		Logger.logInfo("Overwrite: " + (overwrite ? "yes" : "no"));
		int filesImported = 0;
        HashSet<string> filesSeen = new HashSet<string>();
		foreach (string filefilter in fileFilter.Split('|'))
		{
			Logger.logInfo("Filefilter: " + filefilter);
			foreach (string file in System.IO.Directory.GetFiles(inputdir, filefilter))
			{
                // A file matching two parts of the filter is imported once.
                if (!filesSeen.Add(file))
                {
                    continue;
                }
                // The lookup uses the file name with its extension, matching the name given at
                // creation below.
                var es = controllerTarget.ExternalSourceFolder.ExternalSources.Find(System.IO.Path.GetFileName(file));
                // An existing source is skipped unless overwrite is set; with overwrite it is
                // deleted first so the new one can take its name.
                if ( es != null && !overwrite)
                {
                    Logger.logInfo("File: " + es.Name + " already exists in External Sources directory and will not be imported. (Use --overwrite flag)");
                    continue;
                }
                else if (es != null)
				{
			        Logger.logInfo("File: " + System.IO.Path.GetFileName(file) + " exists and will be overwritten.");
                    controllerTarget.ExternalSourceFolder.ExternalSources.Delete(es);

                }
                controllerTarget.ExternalSourceFolder.ExternalSources.CreateFromFile(System.IO.Path.GetFileName(file), file);
				
				Logger.logInfo("Imported file: " + file);
				++filesImported;
			}
		}
		if (filesImported == 0)
		{
			Logger.logWarning("No files were imported (wrong path or filter?)");
		}
		else
		{
			Logger.logInfo("Imported " + filesImported + " source files.");
		}
	}

    /// <summary>
    /// Parses a file order file to an array of strings.
    /// Ignores comments ((*...*)) and (//)
    /// </summary>
    /// <param name="fileOrderPath">Path to the file order file.</param>
    /// <returns>File order file to an array of strings.</returns>
    private string[] parseFileOrderFile(string fileOrderPath)
    {
        // A missing order file yields null; the caller then processes no sources.
        if ( !System.IO.File.Exists(fileOrderPath) )
        {
            Logger.logError("File " + fileOrderPath + " does not exist!");
            return null;
        }
        string text = System.IO.File.ReadAllText(fileOrderPath);
        // Remove comments
        text = Regex.Replace(text, "//.*$", "", RegexOptions.Multiline);
        // '.' does not cross line ends without Singleline, so only comments that open and close on
        // the same line are removed. The match is lazy, so an entry between two comments stays.
        text = Regex.Replace(text, @"\(\*.*?\*\)", "", RegexOptions.Multiline);
        // Removes every whitespace character, so a file name that contains spaces is looked up
        // without them.
        text = Regex.Replace(text, @"\s*", "", RegexOptions.Multiline);
        // By now all whitespace, line breaks included, has been stripped, so entries are
        // effectively separated by ';'. For example, "A.scl; B.scl;" becomes ["A.scl", "B.scl",
        // ""], and the trailing empty entry is skipped by the caller.
        return text.Split(new char[] { ';', '\n' });
    }

    /// <summary>
    /// Generates blocks from the imported external source in the controller target.
    /// Then compiles the source in order to generate the programm blocks.
    /// </summary>
    /// <param name="externalSource">External Source.</param>
    /// <returns>0 on success, 1 on failure.</returns>
    public int GenerateBlocksFromSourceAndCompile(ExternalSource externalSource)
    {
        if ( externalSource == null )
        {
            Logger.logError("Invalid parameter provided");
            // Returns 1 for a null source, so callers can add the result straight into a failure
            // count.
            return 1;
        }

        try
        {
            Logger.logDebug("Generating and compiling blocks from: " + externalSource.Name);
            externalSource.GenerateBlocksFromSourceAndCompile();
            Logger.logInfo(externalSource.Name + ": Blocks generated and compiled.");
            return 0;
        }
        catch (Exception e)
        {
            Logger.logError(e.Message);
            return 1;
        }
    }

    //-------------------------------------------------------------------------
    // Generate blocks from the project
    //-------------------------------------------------------------------------
    /// <summary>
    /// Generate blocks from source in the project as well as copying the sources end executing (generating blocks) from them
    /// and compile them afterwards.
    /// </summary>
    /// <param name="controllerTargetName">Name of the controller target.</param>
    /// <param name="fileFilter">Regex-like file filter string, e.g. *.scl to generate and compile all blocks from scl files in the project</param>
    /// <param name="compilationOrderFilePath">File in which compilation order is specified, like this optional, but recommended, because blocks need to be compiled in certain order.</param>
    /// <returns>0 on success and not zero in case of problem with the generation of blocks from scl.</returns>
    /// <exception cref="ArgumentNullException">Source file is null</exception>
    public int GenerateBlocksFromSourcesAndCompile(string controllerTargetName, string fileFilter, string compilationOrderFilePath = "")
    {
        ControllerTarget controllerTarget = GetControllerTarget(controllerTargetName);
        if(controllerTarget == null)
        {
            throw new ArgumentNullException("Invalid parameter.");
        }
        Logger.logDebug("Generating blocks from external sources");
        int errorCount = 0;
        int processedSourcesCount = 0;

        // No order file provided
        if (compilationOrderFilePath == "")
        {
            // Iterate through sources existing in the ControllerTarget
            foreach (ExternalSource source in controllerTarget.ExternalSourceFolder.ExternalSources)
            {
                // Each filter part is tested on its own; the first part that matches generates the
                // source, once.
                foreach (string filefilter in fileFilter.Split('|'))
                {
                    if ( isMatch(source.Name , filefilter) )
                    {
                        errorCount += GenerateBlocksFromSourceAndCompile(source);
                        processedSourcesCount++;
                        break;
                    }
                }
            }
        }
        // Order file provided
        else
        {
            Logger.logDebug("Generating blocks according to the order from file: " + compilationOrderFilePath);
            // Get names of the source files based upon a compilation order file
            string[] sourceFiles = parseFileOrderFile(compilationOrderFilePath);
            if (sourceFiles != null)
            {
                // With an order file, sources are processed in the listed order, because
                // generation order matters between dependent blocks.
                foreach (string sourceFileRaw in sourceFiles)
                {
                    // Empty entries left by the split are skipped. The whole filter string is
                    // passed, so isMatch checks every alternative.
                    if ("" != sourceFileRaw && isMatch(sourceFileRaw, fileFilter))
                    {
                        Logger.logDebug("Generating blocks from source file: " + sourceFileRaw);
                        // Get External Source from name of the source file
                        ExternalSource source = controllerTarget.ExternalSourceFolder.ExternalSources.Find(sourceFileRaw);
                        errorCount += GenerateBlocksFromSourceAndCompile(source);
                        ++processedSourcesCount;
                    }
                }
            }
        }

        // With nothing processed, a warning takes priority over the error report.
        if (processedSourcesCount == 0)
        {
        	Logger.logWarning("No source files processed (wrong path or filter?)");
        }
        else if (errorCount > 0)
        {
            Logger.logInfo(errorCount + " generation errors.");
        }
        else
        {
        	Logger.logInfo("Processed " + processedSourcesCount + " source files.");
        }
        // The result is the number of sources that failed, 0 on full success.
        return errorCount;
    }
    //-------------------------------------------------------------------------

	/// <summary>
	/// Opens the library
	/// </summary>
	/// <param name="libraryPath">Global library path.</param>
	/// <returns>GlobalLibrary library type.</returns>
	public GlobalLibrary OpenGlobalLibrary(string libraryPath)
    {
        if(tiaPortal == null || string.Empty == libraryPath)
        {
            throw new ArgumentNullException("Invalid parameter.");
        }
        GlobalLibrary globalLibrary = null;
        Logger.logDebug("Opening library...");
        globalLibrary = tiaPortal.GlobalLibraries.Open(libraryPath);
        Logger.logDebug("done...");
        return globalLibrary;
    }

    /// <summary>
    /// Opens the project library
    /// </summary>
    /// <returns>Project library</returns>
    public ProjectLibrary OpenProjectLibrary()
    {
        if(tiaPortal == null)
        {
            throw new ArgumentNullException("Invalid parameter.");
        }
        Siemens.Engineering.Library.ProjectLibrary projectLibrary = null;
        Logger.logDebug("Opening library...");
        // Reads the library of the shared static project; only the portal is checked beforehand.
        projectLibrary = project.ProjectLibrary;
        Logger.logDebug("done...");
        return projectLibrary;
    }

    /// <summary>
    /// Changes number of the datablock, which number is to be tuned.
    /// </summary>
    /// <param name="controllerTarget">Controller target.</param>
    /// <param name="name">Name of datablock which number is to be changed.</param>
    /// <param name="number">New number to be assigned.</param>
    /// <param name="tmpFile">Path of the temporary export file.</param>
    /// <exception cref="ArgumentNullException">Name is null or controller target is null.</exception>
    public void renumberDB(ControllerTarget controllerTarget, string name, Int32 number, string tmpFile)
    {
        if(name == null || controllerTarget == null)
        {
            throw new ArgumentNullException("name in renumerateDB");
        }        
		Logger.logDebug("Trying to assign number: " + number + " to block " + name);

        IDictionary<IBlock, IBlockAggregation> sclBlocks;
        sclBlocks = new Dictionary<IBlock, IBlockAggregation>();

        // Get blocks from the programblock system folder
        sclBlocks = getBlocksFromProgramblockSystemFolder(controllerTarget.ProgramblockFolder, sclBlocks, name);
        if ( sclBlocks.Count() == 0 )
        {
            Logger.logWarning("Block: " + name + " does not exist.");
            return;
        }
        // Renumbering is only done when exactly one block matches; otherwise the method returns
        // without changing anything.
        if (sclBlocks.Count() > 1)
        {
            Logger.logError("Found more than one block with the name: " + name + " .");
            return;
        }

		KeyValuePair<IBlock, IBlockAggregation> entry = sclBlocks.ElementAt(0);
		IBlock block = entry.Key;

        // The compiler result is not read here, so a failed compile does not stop the export and
        // re-import below.
        block.Compile(BuildOptions.None);
		Logger.logDebug("Block: " + name + " (" + block.ProgrammingLanguage + block.Number + ") found and compiled.");

		// Export block to xml
		if (System.IO.File.Exists(tmpFile))
        {
            System.IO.File.Delete(tmpFile);
        }
		// The exported XML is the text that the regex edits below operate on.
		block.Export(tmpFile, ExportOptions.None);
		Logger.logDebug("Exported block to: " + tmpFile);

        // Open coresponding .xml file
        string sourceCode = System.IO.File.ReadAllText(tmpFile);
        // Change block number in the file if necessary
        // When the number is already the requested one, only the AutoNumber flag is changed.
        if (block.Number != number)
        {
            // Non-greedy, so each <Number> element is rewritten on its own. Every <Number> element
            // in the exported file receives the new value, not just the first.
            sourceCode = Regex.Replace(sourceCode, @"<Number>.*?</Number>", "<Number>" + number + "</Number>", RegexOptions.Multiline);
            Logger.logDebug("Number of the block updated in the file.");
        }
        // Set AutoNumber as False
        if (sourceCode.Contains("<AutoNumber>"))
        {
            // An existing true flag is switched off so the imported block keeps the number written
            // above instead of having one assigned.
            sourceCode = Regex.Replace(sourceCode, @"<AutoNumber>true</AutoNumber>", "<AutoNumber>false</AutoNumber>", RegexOptions.Multiline);
        }
        else
        {
            // Without an AutoNumber element, one set to false is inserted after every closing
            // </Number> tag.
            sourceCode = Regex.Replace(sourceCode, @"</Number>", "</Number>\n<AutoNumber>false</AutoNumber>", RegexOptions.Multiline);
        }
		Logger.logDebug("AutoNumber parameter set to FALSE in the file.");

		// Save changes in the xml file
		System.IO.File.WriteAllText(tmpFile, sourceCode);
		Logger.logDebug("File modified and saved.");

		// Import xml file back to TIA
		entry.Value.Import(tmpFile, ImportOptions.Override);
		Logger.logDebug("Imported block from: " + tmpFile);

		// Delete file with temporary original name
		System.IO.File.Delete(tmpFile);

        Logger.logInfo("Number of the block " + name + " set to " + number);
    }
}
