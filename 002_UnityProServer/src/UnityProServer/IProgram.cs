/*
 * COM interface for a project's program, which gives the task collection that Process searches for
 * the PSR_MAST_TASK task.
 */
using System;
using System.Runtime.InteropServices;

namespace UnityProServer
{
    [TypeIdentifier, Guid("13639205-C7A6-11D4-A251-0006290515BB"), ComImport]
    public interface IProgram
    {
        ITasks Tasks
        {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
}
