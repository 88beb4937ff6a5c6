using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// The jobs' tests start the built programs, which keep their state in statics and end with exit.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a program of this repository under Mono as a user does, in a folder of the test's own.
/// </summary>
static class Run
{
    public static readonly string Tiacli = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tiacli.exe");
    public static readonly string Ucli = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uCLI.exe");

    public static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "plctools-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    public static Tuple<int, string> Program(string exe, string folder, params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + String.Join(" ", args.Select(a => "\"" + a + "\"")))
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (Process process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return Tuple.Create(process.ExitCode, output + error.Result);
        }
    }
}
