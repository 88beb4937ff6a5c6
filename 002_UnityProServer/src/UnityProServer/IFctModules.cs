/*
 * COM collection of functional modules that can be enumerated and can import a module file with a
 * chosen import strategy.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityProServer
{
  [Guid("554EAE52-4F5B-11D5-88F1-00062926BB4F"), DefaultMember("Add"), TypeIdentifier, ComImport]
  public interface IFctModules : IEnumerable
  {
    /// <summary>
    /// DispId -4 is the standard COM new-enumerator id, and the custom marshaler wraps the returned
    /// enumerator so that foreach works from C#.
    /// </summary>
    [DispId(-4)]
    [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    IEnumerator GetEnumerator();
    [DispId(6)]
    void ImportWithStrategy([In, MarshalAs(UnmanagedType.BStr)] string FileNameToImport, [In] epsrImportOption psrImportStrategy = epsrImportOption.psrImportOptionKeepPrevious);
  }
}
