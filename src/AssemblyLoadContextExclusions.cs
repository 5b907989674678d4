/*
 * Holds one shared list of eleven assembly names, without file extensions, for code in the same
 * assembly to read.
 */
namespace Torritix.UnifiedAgent.Common;

internal static class AssemblyLoadContextExclusions
{
    /// <summary>
    /// readonly fixes only the array reference, so any code in this assembly can still overwrite
    /// single entries.
    /// </summary>
    public static readonly string[] FileNames =
    [
        "Torritix.RPC.Transport",
        "Torritix.UnifiedAgent.Common",
        "Torritix.UnifiedAgent.TorritixTechHubSettings",
        "Torritix.UnifiedAgent.DynamicObjectGenerator",
        "Torritix.UnifiedAgent.RemotePlugin.Client",
        "Torritix.UnifiedAgent.RemotePlugin.Common",
        "Torritix.UnifiedAgent.RemotePlugin.Interfaces",
        "Torritix.UnifiedAgent.SubAgentControl.Client",
        "Torritix.UnifiedAgent.SubAgentControl.Common",
        "Torritix.UnifiedAgent.SubAgentControl.Interfaces",
        "Newtonsoft.Json",
    ];
}
