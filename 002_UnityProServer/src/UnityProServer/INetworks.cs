/*
 * COM collection of a project's networks. Process calls only ImportWithStrategy on it and passes
 * the overwrite option instead of the keep-previous default.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityProServer
{
    [DefaultMember("Add"), TypeIdentifier, ComImport, Guid("096A0963-6EFD-11D5-88FC-00062926BB4F")]
    public interface INetworks : IEnumerable
    {
        [DispId(7)]
        void ImportWithStrategy([In, MarshalAs(UnmanagedType.BStr)] string FileNameToImport, [In] epsrImportOption psrImportStrategy = epsrImportOption.psrImportOptionKeepPrevious);
    }
}
