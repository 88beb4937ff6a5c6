/*
 * COM interface for a project's hardware configuration, which Process uses to import a
 * configuration file and to export one to disk.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityProServer
{
    [Guid("D07185B1-00D0-11D5-A242-0006296240B1"), TypeIdentifier, ComImport]
    public interface IConfiguration
    {
        [DispId(1)]
        void Import([In, MarshalAs(UnmanagedType.BStr)] string FileNameToImport);
        [DispId(2)]
        void Export([In, MarshalAs(UnmanagedType.BStr)] string FileNameToExport, [In] int ExportOption = 0);
    }
}
