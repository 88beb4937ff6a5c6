using System;
using System.Runtime.InteropServices;

namespace UnityProServer
{
    /// <summary>
    /// The server's output window. GetContentsAsString gives the lines of one tab, such as BUILD,
    /// ANALYZE or SOURCE, or null when the tab is empty.
    /// </summary>
    public interface OutputWindow
    {
        string[] GetContentsAsString([In, MarshalAs(UnmanagedType.BStr)] string tab);
    }
}
