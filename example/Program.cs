// Example.exe <report folder> [<process id>]: the library caller's part, with the console log.
using System.Diagnostics;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Interfaces.ServiceInfo;
using Torritix.UnifiedAgent.Common;

// With no report folder argument, the program prints usage to standard error and exits with code
// 1.
if (args.Length < 1)
{
    Console.Error.WriteLine("Usage: Example.exe <report folder> [<process id>]");
    return 1;
}

var log = new ConsoleLog();

IDTHInfoCollector collector = new DTHInfoCollector(args[0], log);
collector.CollectInformation();
Console.WriteLine($"Report: {collector.OutputFullFileNamePath}");

// The optional second argument is parsed as a process id, and int.Parse throws on text that isn't
// a number. Without that argument, the current process is named.
var process = args.Length > 1 ? Process.GetProcessById(int.Parse(args[1])) : Process.GetCurrentProcess();
Console.WriteLine($"Process name: \"{new ProcessWrapper(process).GetProcessName(CancellationToken.None, log)}\"");

// The start type is written to the shared instance and then read back from it.
ServiceInfo.Instance.ServiceStartType = ServiceStartType.Automatic;
Console.WriteLine($"Service start type: {ServiceInfo.Instance.ServiceStartType}");
return 0;
