namespace Torritix.UnifiedAgent.Common;

/// <summary>
/// Collects diagnostic information about an installed TechHub into one report file.
/// </summary>
public interface IDTHInfoCollector
{
    /// <summary>
    /// Full path of the report written by the last <see cref="CollectInformation"/> call.
    /// </summary>
    string OutputFullFileNamePath { get; }

    /// <summary>
    /// Collects information about DTH and writes it to the output file
    /// </summary>
    /// <param name="startTime">Only retrieve logs that were written from this date</param>
    void CollectInformation(DateTime? startTime = null);
}
