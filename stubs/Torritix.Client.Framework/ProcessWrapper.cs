// Stand-in for the maker's Torritix.Client.Framework process wrapper around a System.Diagnostics.Process.
// This host has no process handles: Handle gives the process id, which the kernel32 stand-in
// (stubs/kernel32) takes in their place.
using System.Diagnostics;

namespace Torritix.Client.Framework.Common;

public class ProcessWrapper(Process process) : IProcessWrapper
{
    public ProcessModule MainModule => process.MainModule;

    public IntPtr Handle => new(process.Id);
}
