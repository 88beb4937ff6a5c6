/*
 * COM interface for one functional module: deleteLogic reads its Name for the log, detaches its
 * objects and then deletes it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityProServer
{
  [DefaultMember("Name"), Guid("554EAE54-4F5B-11D5-88F1-00062926BB4F"), ComImport, TypeIdentifier]
  public interface IFctModule
  {
    string Name
    {
      [DispId(0)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
      [DispId(0)]
      [param: In, MarshalAs(UnmanagedType.BStr)]
      set;
    }
    [DispId(3)]
    void Delete();
    [DispId(11)]
    void DetachAllObjects();
  }
}
