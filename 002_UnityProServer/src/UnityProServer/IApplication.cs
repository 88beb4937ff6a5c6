/*
 * Declares the COM dispatch interface through which the command-line tool drives the project
 * server. Through it the tool gets the open project and imports or closes a project, opens a PLC
 * connection and sends run and stop commands. It also compares the project with the PLC and reads
 * the output window. Each member is bound to the server by its DispId, so those numbers must stay
 * as they are.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UnityProServer
{
    [ComImport, Guid("976E88E4-4684-11D4-8215-00104B448E0B"), TypeIdentifier]
    public interface IApplication
    {
        /// <summary>
        /// Seen from C# as an indexer: Process reads application[1], which passes 1 as
        /// lWriteAccessToken, to get the current project.
        /// </summary>
        [IndexerName("Project")]
        IProject this[[In] int lWriteAccessToken = 0]
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(33)]
        void ImportProject([MarshalAs(UnmanagedType.BStr)] string sourceFilename);
        [DispId(24)]
        void ProjectClose();
        string PlcConnectionAddress
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        [DispId(14)]
        void TargetConnectionOpen([In] epsrTargetConnection target, [In, MarshalAs(UnmanagedType.BStr)] string BstrNameReservation, [In] epsrConnectionMode ConnectionMode, [In, MarshalAs(UnmanagedType.Interface)] IProject pProject);
        int IsTargetConnectedEqual
        {
            [DispId(23)]
            get;
        }
        [DispId(19)]
        void TargetSendCommand([In] epsrPlcCommand newPlcCommand, [In, MarshalAs(UnmanagedType.Interface)] IProject pProject);
        OutputWindow OutputWindow
        {
            [DispId(43)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
