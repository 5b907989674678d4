/*
 * Tests DTHInfoCollector against a private Mono registry and a local event log kept under a
 * temporary root folder. Each test seeds its own registry keys, files and events, then runs one
 * collection into a report folder. It checks the report text between a section's START and END
 * markers. Every test starts with a TechHub folder registered as InstallLocation, and Dispose
 * deletes the whole root afterwards.
 */
using System.Diagnostics;
using Microsoft.Win32;
using Torritix.Client.Framework.Common;
using Xunit;

namespace Torritix.UnifiedAgent.Common.Tests;

/// <summary>
/// Mono keeps one registry per process, read from MONO_REGISTRY_PATH at the first access, so these tests
/// share one collection and each arranges its own keys, folders and events.
/// </summary>
[Collection("Registry")]
public class DTHInfoCollectorTests : IDisposable
{
    private const string TechHubKey = @"SOFTWARE\Torritix\Torritix TechHub";
    /// <summary>
    /// xUnit builds one instance per test, so each test gets its own root folder and leaves nothing
    /// behind for the next test.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), $"dth-{Guid.NewGuid():N}");
    private readonly string _installFolder;

    static DTHInfoCollectorTests()
    {
        // A static constructor runs once, before the first instance, so the registry path is
        // already set when Registry.LocalMachine is first touched.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), $"registry-{Guid.NewGuid():N}"));
    }

    public DTHInfoCollectorTests()
    {
        // Wiping these subtrees keeps one test's keys out of the next test, since all tests share
        // the same registry.
        foreach (var key in new[] { @"SOFTWARE\Torritix", @"SOFTWARE\Microsoft", "HARDWARE" })
        {
            // Passing false makes a missing subtree no error, so the first test can run against an
            // empty registry.
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
        }

        _installFolder = Directory.CreateDirectory(Path.Combine(_root, "TechHub")).FullName;
        SetValue(TechHubKey, "InstallLocation", _installFolder);
        // Event log files go into this test's own root folder, which Dispose removes.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", $"local:{Path.Combine(_root, "eventlog")}");
    }

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public void AnInstalledMachineGivesAReportOfNineSections()
    {
        var assembly = Path.Combine(_installFolder, "Agent.exe");
        // A copy of a real .NET assembly lets DTH FOLDER report its version as 1.0.0.0. The same
        // path is then registered as the agent executable, the RPM assembly and the plugin DLL.
        File.Copy(typeof(DTHInfoCollector).Assembly.Location, assembly);
        File.WriteAllText(Path.Combine(_installFolder, "settings.json"), "{ \"Channel\": \"Stable\" }");
        SetValue(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemManufacturer", "Contoso");
        SetValue(@"HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", "Laptop 14");
        // TORRITIX SW must list the entry whose Publisher is Torritix and leave out the editor
        // entry.
        SetValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\hub", "Publisher", "Torritix");
        SetValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\editor", "DisplayName", "Plain Editor");
        SetValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State", "ImageState", "IMAGE_STATE_COMPLETE");
        SetValue(TechHubKey + @"\AgentRegistration\agent", "ExecutablePath", assembly);
        SetValue(TechHubKey + @"\RPMRegistration\rpm\PublishingAssemblies", "Rpm", assembly);
        SetValue(@"SOFTWARE\Torritix\CoreServices.Client\AgentPlugins\plugin", "DllPath", assembly);
        WriteEvent("Torritix TechHub", "TechHub stopped");
        // This event comes from another source, so it must not appear in EVENTS.
        WriteEvent("Spooler", "Spooler stopped");
        var log = new RecordingLog();

        var report = Collect(log: log);

        Assert.DoesNotContain("Unable to collect", report);
        Assert.Contains("FileName: Agent.exe, Version: 1.0.0.0", Section(report, "DTH FOLDER"));
        Assert.Contains("Manufacturer: Contoso", Section(report, "SYSTEM INFO"));
        Assert.Contains("Model: Laptop 14", Section(report, "SYSTEM INFO"));
        Assert.Contains("Publisher: Torritix", Section(report, "TORRITIX SW"));
        Assert.DoesNotContain("Plain Editor", Section(report, "TORRITIX SW"));
        Assert.Contains(".NET SDK", Section(report, "DOTNET"));
        Assert.Contains("Message: TechHub stopped", Section(report, "EVENTS"));
        Assert.DoesNotContain("Spooler", Section(report, "EVENTS"));
        Assert.Contains("{ \"Channel\": \"Stable\" }", Section(report, "JSON"));
        Assert.Contains($"InstallLocation: {_installFolder}", Section(report, "DTH REG"));
        Assert.Contains($"DllPath: {assembly}", Section(report, "DTH REG"));
        // The exact count is asserted, so adding or removing any Torritix registry key or value in
        // this setup changes the expected 13.
        Assert.Contains("DTH registry information collected. Key and values found: 13.", log);
        Assert.Contains("System's Image State: IMAGE_STATE_COMPLETE", Section(report, "OOBE"));
        // Each ACL entry is the path, then a new line, then a tab-indented compliance line. The
        // agent executable gets both a file check and a directory check.
        Assert.Contains($"Assembly: {assembly}{Environment.NewLine}\tFile ACL Compliant:", Section(report, "ACLs"));
        Assert.Contains($"ExecutablePath: {assembly}{Environment.NewLine}\tFile ACL Compliant:", Section(report, "ACLs"));
        Assert.Contains($"ExecutablePath: {assembly}{Environment.NewLine}\tDirectory ACL Compliant:", Section(report, "ACLs"));
    }

    [Fact]
    public void NoInstallLocationOrNoFolderThrows()
    {
        // Deleting the key removes the InstallLocation set by the constructor. A null report
        // folder is checked separately.
        Registry.LocalMachine.DeleteSubKeyTree(TechHubKey);

        Assert.Throws<InvalidOperationException>(() => new DTHInfoCollector(_root));
        Assert.Throws<ArgumentNullException>(() => new DTHInfoCollector(null));
    }

    [Fact]
    public void AFailingSectionWritesItsErrorInItsOwnBannerAndTheRestStillRun()
    {
        // A registered folder that doesn't exist should make only DTH FOLDER fail, while the later
        // OOBE section is still written.
        SetValue(TechHubKey, "InstallLocation", Path.Combine(_root, "missing"));
        SetValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State", "ImageState", "IMAGE_STATE_COMPLETE");

        var report = Collect();

        Assert.Contains("Unable to collect DTH folder information", Section(report, "DTH FOLDER"));
        Assert.Contains("System's Image State: IMAGE_STATE_COMPLETE", Section(report, "OOBE"));
    }

    [Fact]
    public void EventsWrittenAtOrBeforeStartTimeAreLeftOut()
    {
        WriteEvent("Torritix TechHub", "TechHub old");
        // The gaps on both sides of startTime stop clock resolution from placing either event on
        // the wrong side of it.
        Thread.Sleep(50);
        var startTime = DateTime.Now;
        Thread.Sleep(50);
        WriteEvent("Torritix TechHub", "TechHub new");

        var events = Section(Collect(startTime), "EVENTS");

        Assert.DoesNotContain("TechHub old", events);
        Assert.Contains("TechHub new", events);
    }

    [Fact]
    public void AclsReportAFileOthersCanWriteAndRegistrationsWithoutTheirValues()
    {
        var file = Path.Combine(_installFolder, "Rpm.dll");
        File.WriteAllText(file, string.Empty);
        // Setting the other-write bit is what AclChecker treats as unprivileged write access, so
        // this file must show as non-compliant.
        Process.Start("chmod", $"o+w {file}").WaitForExit();
        SetValue(TechHubKey + @"\RPMRegistration\rpm\PublishingAssemblies", "Rpm", file);
        // These registration keys have no values. The report must name each one and say why it was
        // skipped.
        Registry.LocalMachine.CreateSubKey(TechHubKey + @"\RPMRegistration\bare").Dispose();
        Registry.LocalMachine.CreateSubKey(TechHubKey + @"\AgentRegistration\bare").Dispose();

        var acls = Section(Collect(), "ACLs");

        Assert.Contains("File ACL Compliant: False", acls);
        Assert.Contains(@"RPMRegistration\bare\PublishingAssemblies', because key was not found.", acls);
        Assert.Contains(@"AgentRegistration\bare\' executable path, because '' is null or empty.", acls);
    }

    private static void SetValue(string keyPath, string name, string value)
    {
        using var key = Registry.LocalMachine.CreateSubKey(keyPath);
        key.SetValue(name, value);
    }

    private static void WriteEvent(string source, string message)
    {
        if (!EventLog.SourceExists(source))
        {
            EventLog.CreateEventSource(source, "Application");
        }

        EventLog.WriteEntry(source, message);
    }

    private string Collect(DateTime? startTime = null, ILog log = null)
    {
        // The report goes under the root so that Dispose cleans it up.
        var collector = new DTHInfoCollector(Path.Combine(_root, "report"), log);
        collector.CollectInformation(startTime);
        return File.ReadAllText(collector.OutputFullFileNamePath);
    }

    private static string Section(string report, string name)
    {
        // Returns the text from the START marker up to the END marker, leaving the END marker out.
        // If either marker is missing, the index or length passed to Substring is negative,
        // Substring throws, and the test fails.
        var start = report.IndexOf($"{name} START", StringComparison.Ordinal);
        return report.Substring(start, report.IndexOf($"{name} END", StringComparison.Ordinal) - start);
    }

    /// <summary>
    /// Stores every message of every level in order, so a test can assert on an exact log line.
    /// </summary>
    private class RecordingLog : List<string>, ILog
    {
        public void Trace(string message) => Add(message);

        public void Info(string message) => Add(message);

        public void Warning(string message) => Add(message);

        public void Warning(Exception exception, string message) => Add(message);

        public void Error(string message) => Add(message);
    }
}
