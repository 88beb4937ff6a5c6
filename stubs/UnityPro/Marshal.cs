// Stand-in for System.Runtime.InteropServices.Marshal, of which uCLI calls only ReleaseComObject.
// There is no COM on these machines: the Unity Pro stand-in's objects are plain .NET objects with
// no COM reference to release, and Mono's Marshal.ReleaseComObject throws ArgumentException for
// them. Declared in namespace uCLI, so Process.cs binds to it without a change.
namespace uCLI
{
    static class Marshal
    {
        /// <summary>
        /// Nothing to release: uCLI ignores the reference count that the real call returns.
        /// </summary>
        public static void ReleaseComObject(object o)
        {
        }
    }
}
