/*
 * Declares, for COM interop, the enumerations and interfaces through which managed code works with
 * an automation server's project objects. Callers start from IProject, which exposes sub-objects
 * such as Variables, Program and Configuration, and methods the server carries out, such as
 * building, analyzing, transferring, saving and exporting. Task and section collections add
 * enumeration, lookup and import. Each interface is ComImport and has no managed implementation,
 * so every call goes to the COM object through a runtime callable wrapper. Enum values and
 * dispatch IDs cross that boundary as plain integers, so the numbers shown must stay as they are.
 */
namespace UnityProServer {
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// Type equivalence is decided by the scope GUID and the identifier string in
    /// TypeIdentifierAttribute, not by the C# name. Those two strings must stay exactly as shown
    /// for values to pass between assemblies that declare the same enum.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("ED3B3B87-4685-11D4-8215-00104B448E0B")]
    [TypeIdentifierAttribute("c23c04ed-438c-11d4-a1e9-000629a2f326", "UnityProServer.epsrConnectionMode")]
    public enum epsrConnectionMode {
        
        /// <summary>
        /// Zero is the value a default-initialized epsrConnectionMode holds, so an unset field
        /// reads as Unknown rather than Primary.
        /// </summary>
        psrConnectionModeUnknown = 0,
        
        psrConnectionModePrimary = 1,
        
        psrConnectionModeSecondary = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("ED3B3B82-4685-11D4-8215-00104B448E0B")]
    [TypeIdentifierAttribute("c23c04ed-438c-11d4-a1e9-000629a2f326", "UnityProServer.epsrImportOption")]
    public enum epsrImportOption {
        
        /// <summary>
        /// Overwrite is 0, so default(epsrImportOption) means overwrite. ImportWithStrategy does
        /// not rely on that, because it defaults explicitly to KeepPrevious.
        /// </summary>
        psrImportOptionOverwrite = 0,
        
        psrImportOptionKeepPrevious = 1,
        
        psrImportOptionRename = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("ED3B3B86-4685-11D4-8215-00104B448E0B")]
    [TypeIdentifierAttribute("c23c04ed-438c-11d4-a1e9-000629a2f326", "UnityProServer.epsrPlcCommand")]
    public enum epsrPlcCommand {
        
        /// <summary>
        /// Stop is 0, so a zero-initialized epsrPlcCommand means Stop, never Run.
        /// </summary>
        psrPlcCommandStop = 0,
        
        psrPlcCommandInit = 1,
        
        psrPlcCommandRun = 2,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("C68B89AF-C156-11D4-B229-0002553484A6")]
    [TypeIdentifierAttribute("c23c04ed-438c-11d4-a1e9-000629a2f326", "UnityProServer.epsrTargetConnection")]
    public enum epsrTargetConnection {
        
        /// <summary>
        /// Connecting to the PLC is 0, the enum's default value, so selecting the simulator takes
        /// an explicit 1.
        /// </summary>
        psrConnectToPlc = 0,
        
        psrConnectToSimulator = 1,
    }
    
    [System.Runtime.InteropServices.GuidAttribute("7AFD0FFB-CCE7-11D4-A254-0006290515BB")]
    [TypeIdentifierAttribute("c23c04ed-438c-11d4-a1e9-000629a2f326", "UnityProServer.epsrTaskType")]
    public enum epsrTaskType {
        
        /// <summary>
        /// Numbering starts at 3, so default(epsrTaskType) is 0 and matches no member. The values
        /// run from 3 to 8 in steps of one and are sent to the server as these integers.
        /// </summary>
        PSR_FAST_TASK = 3,
        
        PSR_MAST_TASK = 4,
        
        PSR_AUX0_TASK = 5,
        
        PSR_AUX1_TASK = 6,
        
        PSR_AUX2_TASK = 7,
        
        PSR_AUX3_TASK = 8,
    }
    
    /// <summary>
    /// When a COM object is cast to IProject, the runtime asks it for this GUID through
    /// QueryInterface. The cast throws InvalidCastException if the object does not implement the
    /// interface.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("06BEE8EC-42B8-11D4-A1E9-000629A2F326")]
    [TypeIdentifierAttribute()]
    [ComImport()]
    public interface IProject {
        /// <summary>
        /// The getter and setter share dispatch ID 1, because under IDispatch a property get and
        /// put are told apart by the invoke kind, not by the ID. The string travels as a BSTR in
        /// both directions.
        /// </summary>
        string Name {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Sub-object getters are marshaled as UnmanagedType.Interface, so the returned pointer is
        /// wrapped in a runtime callable wrapper typed to the declared interface.
        /// </summary>
        UnityProServer.IVariables Variables {
            [System.Runtime.InteropServices.DispIdAttribute(11)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        UnityProServer.IProgram Program {
            [System.Runtime.InteropServices.DispIdAttribute(12)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        UnityProServer.IConfiguration Configuration {
            [System.Runtime.InteropServices.DispIdAttribute(13)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        UnityProServer.IFctModules FctModules {
            [System.Runtime.InteropServices.DispIdAttribute(15)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        UnityProServer.INetworks Networks {
            [System.Runtime.InteropServices.DispIdAttribute(16)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// The action methods take no arguments and return nothing. A failing HRESULT from the
        /// server surfaces as an exception rather than as a return code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        void BuildAll();
        
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        void Analyze();
        
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        void TransferAllPCtoPLC();
        
        /// <summary>
        /// FileName is an in-only BSTR, and a null string marshals as a null BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        void SaveAs([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileName);
        
        /// <summary>
        /// ExportOption is optional, so C# callers that omit it send 0, and the meaning of that
        /// value rests with the server.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(33)]
        void Export([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileNameToExport, [System.Runtime.InteropServices.InAttribute()] int ExportOption = 0);
    }
    
    [System.Runtime.InteropServices.GuidAttribute("7AFD0FF5-CCE7-11D4-A254-0006290515BB")]
    [System.Reflection.DefaultMemberAttribute("Name")]
    [TypeIdentifierAttribute()]
    [ComImport()]
    public interface ISection {
        /// <summary>
        /// Dispatch ID 0 is the default member, matching DefaultMemberAttribute("Name"), so a
        /// late-bound read of the section object without a member name yields its Name.
        /// </summary>
        string Name {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Same shape as IProject.Export: FileNameToExport goes in as a BSTR, and ExportOption
        /// defaults to 0.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void Export([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileNameToExport, [System.Runtime.InteropServices.InAttribute()] int ExportOption = 0);
    }
    
    [System.Runtime.InteropServices.GuidAttribute("7AFD0FF4-CCE7-11D4-A254-0006290515BB")]
    [System.Reflection.DefaultMemberAttribute("Add")]
    [TypeIdentifierAttribute()]
    [ComImport()]
    public interface ISections : System.Collections.IEnumerable {
        /// <summary>
        /// Dispatch ID -4 is the standard new-enum member. The custom marshaler turns the returned
        /// IEnumVARIANT into an IEnumerator, and new hides IEnumerable.GetEnumerator so that
        /// foreach over ISections goes through this member. Items come back typed as object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, Cust" +
            "omMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        /// <summary>
        /// If the strategy is omitted, KeepPrevious (1) is sent rather than the enum's zero value
        /// Overwrite, so leaving out the argument never asks for Overwrite.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void ImportWithStrategy([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileNameToImport, [System.Runtime.InteropServices.InAttribute()] UnityProServer.epsrImportOption psrImportStrategy = UnityProServer.epsrImportOption.psrImportOptionKeepPrevious);
    }
    
    [System.Runtime.InteropServices.GuidAttribute("7AFD0FF3-CCE7-11D4-A254-0006290515BB")]
    [System.Reflection.DefaultMemberAttribute("Name")]
    [TypeIdentifierAttribute()]
    [ComImport()]
    public interface ITask {
        /// <summary>
        /// Sections is the route from a task to its section collection, where sections are
        /// enumerated or imported.
        /// </summary>
        UnityProServer.ISections Sections {
            [System.Runtime.InteropServices.DispIdAttribute(9)]
            [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    
    [System.Runtime.InteropServices.GuidAttribute("7AFD0FF2-CCE7-11D4-A254-0006290515BB")]
    [System.Reflection.DefaultMemberAttribute("Add")]
    [TypeIdentifierAttribute()]
    [ComImport()]
    public interface ITasks : System.Collections.IEnumerable {
        /// <summary>
        /// EnumTaskName is marshaled as UnmanagedType.Struct, which for an object parameter means a
        /// VARIANT, so any boxed value the server accepts can be passed. Id defaults to 0 when
        /// omitted.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        UnityProServer.ITask Item([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object EnumTaskName, [System.Runtime.InteropServices.InAttribute()] int Id = 0);
    }
    
    [System.Runtime.InteropServices.GuidAttribute("06BEE8EF-42B8-11D4-A1E9-000629A2F326")]
    [TypeIdentifierAttribute()]
    [ComImport()]
    public interface IVariables : System.Collections.IEnumerable {
        /// <summary>
        /// FileNameExport is an in-only BSTR, and ExportOption defaults to 0, as in the other
        /// Export methods.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        void Export([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string FileNameExport, [System.Runtime.InteropServices.InAttribute()] int ExportOption = 0);
    }
}
