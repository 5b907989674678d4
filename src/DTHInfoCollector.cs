using System.Diagnostics;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Security;
using Microsoft.Win32;
using DiagnosticsProcessStartInfo = System.Diagnostics.ProcessStartInfo;

namespace Torritix.UnifiedAgent.Common;

/// <summary>
/// Builds one text report in sections, each framed by a three-line banner; a failing section writes
/// its error text inside its own banner and the remaining sections still run.
/// </summary>
public class DTHInfoCollector: IDTHInfoCollector
{
    public string OutputFullFileNamePath { get; private set; } = string.Empty;

    private string _outputDir;
    private string _dthFolderPath;

    private const string _dthRegistryKey = @"SOFTWARE\Torritix\Torritix TechHub";
    private const string _coreRegistryKey = @"SOFTWARE\Torritix\CoreServices.Client";
    private const string _dthFullRegistryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\Torritix TechHub";
    private const string _dthKeyValueInstallLocation = "InstallLocation";
    private const string _dthFolderOutputFile = "DTHInformation.txt";
    private const string _systemBIOSRegistryKey = @"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS\";
    private const string _systemManufacturer = "SystemManufacturer";
    private const string _systemModel = "SystemProductName";

    private readonly ILog _log;

    /// <summary>
    /// Creates the output directory if missing and throws when the install location cannot be read,
    /// so an instance only exists for an installed hub.
    /// </summary>
    public DTHInfoCollector(string outputDir, ILog log = null)
    {
        _outputDir = outputDir ?? throw new ArgumentNullException(nameof(outputDir));

        if (!Directory.Exists(_outputDir))
        {
            Directory.CreateDirectory(_outputDir);
        }

        // An unreadable key or value, or a non-string value, all come back as an empty string
        // here, which leads to the throw below.
        var installFolder = GetRegistryValue(_dthFullRegistryKey, _dthKeyValueInstallLocation);

        if (!string.IsNullOrEmpty(installFolder))
        {
            _dthFolderPath = installFolder;
        }
        else
        {
            throw new InvalidOperationException($"DTH folder path not found in registry. Cannot collect information if DTH is not installed.");
        }

        _log = log;
    }

    /// <summary>
    /// Collects information about DTH and writes it to the output file
    /// </summary>
    /// <param name="startTime">Only retrieve logs that were written from this date. Default is 7 days before the current date</param>
    public void CollectInformation(DateTime? startTime = null)
    {
        // Uses local time, since the event filter compares it against local write times.
        startTime ??= DateTime.Now.AddDays(-7.0D);
        OutputFullFileNamePath = Path.Combine(_outputDir, _dthFolderOutputFile);

        // The first section overwrites any earlier report of the same name; every later section
        // appends, so this call must stay first.
        File.WriteAllLines(OutputFullFileNamePath, GetDTHInstallationFolderInfo());
        File.AppendAllLines(OutputFullFileNamePath, GetSystemInfo());
        File.AppendAllLines(OutputFullFileNamePath, GetTorritixInstalledSoftwareInfo());
        File.AppendAllLines(OutputFullFileNamePath, GetDotNetInfo());
        File.AppendAllLines(OutputFullFileNamePath, GetDTHEventsFromApplicationLogs(startTime.Value));
        File.AppendAllLines(OutputFullFileNamePath, GetJsonFilesFromDTHFolder());
        File.AppendAllLines(OutputFullFileNamePath, GetRegistryInfoForCoreSubagentAndDTH());
        File.AppendAllLines(OutputFullFileNamePath, GetSystemOOBEInformation());
        File.AppendAllLines(OutputFullFileNamePath, GetACLsForRegisteredSubagentsAndPlugins());
    }

    /// <summary>
    /// Returns information about the files in the DTH installation folder
    /// </summary>
    /// <returns>List of DTH information</returns>
    private IEnumerable<string> GetDTHInstallationFolderInfo()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("DTH FOLDER START"));

        try
        {
            // Lazy query: it runs again for the Count in the log line below, re-reading the folder
            // and each file's version.
            var folderInfo = Directory.GetFiles(_dthFolderPath).Select(file =>
            {
                var fileInfo = new FileInfo(file);
                string version = "Unknown";

                try
                {
                    // FileVersion can be null for files without version resources; failures keep
                    // "Unknown".
                    version = FileVersionInfo.GetVersionInfo(file).FileVersion;
                }
                catch
                {
                }

                return $"LINE HEADER >>> FileName: {fileInfo.Name}, Version: {version}, " +
                       $"CreationTime: {fileInfo.CreationTime}, " +
                       $"LastWriteTime: {fileInfo.LastWriteTime}";
            });
            result.AddRange(folderInfo);

            _log?.Info($"DTH folder information collected. File count: {folderInfo.Count()}.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect DTH folder information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("DTH FOLDER END"));

        return result;
    }

    /// <summary>
    /// Returns information about the system
    /// </summary>
    /// <returns>List of System information</returns>
    private IEnumerable<string> GetSystemInfo()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("SYSTEM INFO START"));

        try
        {
            // The key path ends in a backslash; an absent value gives an empty string and no line
            // is written.
            var manufacturer = GetRegistryValue(_systemBIOSRegistryKey, _systemManufacturer);

            if (!string.IsNullOrEmpty(manufacturer))
            {
                result.Add($"SYSTEM HEADER >>> Manufacturer: {manufacturer}");
            }

            var model = GetRegistryValue(_systemBIOSRegistryKey, _systemModel);

            if (!string.IsNullOrEmpty(model))
            {
                result.Add($"SYSTEM HEADER >>> Model: {model}");
            }
        }
        catch (Exception e)
        {
            var message = $"Unable to collect system information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("SYSTEM INFO END"));

        return result;
    }

    /// <summary>
    /// Returns information about Torritix installed software in the system
    /// </summary>
    /// <returns>List of Torritix installed software information</returns>
    private IEnumerable<string> GetTorritixInstalledSoftwareInfo()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("TORRITIX SW START"));

        try
        {
            List<string> torritixInstalledSw = [];
            // Read through the registry view of the running process; the second key holds 32-bit
            // installs on a 64-bit system, and a program listed under both appears twice.
            var x64RegistryKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            torritixInstalledSw.AddRange(ListTORRITIXApplicationsFromRegistry(x64RegistryKey));

            var x86RegistryKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            torritixInstalledSw.AddRange(ListTORRITIXApplicationsFromRegistry(x86RegistryKey));

            result.AddRange(torritixInstalledSw);

            _log?.Info($"Torritix software information collected. TORRITIX SW count:{torritixInstalledSw.Count}.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect Torritix software information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("TORRITIX SW END"));

        return result;
    }

    /// <summary>
    /// Returns dotnet information in the system
    /// </summary>
    /// <returns>List of dotnet information</returns>
    private IEnumerable<string> GetDotNetInfo()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("DOTNET START"));

        try
        {
            var startInfo = new DiagnosticsProcessStartInfo("dotnet", $"--info")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (var process = Process.Start(startInfo))
            {
                if (process != null)
                {
                    var output = process.StandardOutput.ReadToEnd();
                    result.Add(output);
                }
            }

            _log?.Info("Dotnet information collected.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect dotnet information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("DOTNET END"));

        return result;
    }

    /// <summary>
    /// Returns the DTH related entries in the Application log 
    /// </summary>
    /// <param name="startTime">Only retrieve logs that were written after this date</param>
    /// <returns>List of DTH log</returns>
    private IEnumerable<string> GetDTHEventsFromApplicationLogs(DateTime startTime)
    {
        List<string> result = [];
        result.AddRange(AddSeparator("EVENTS START"));

        try
        {
            // Reads every Application log entry and filters in memory, so the time cost grows with
            // the size of the log.
            using var applicationLog = new EventLog("Application");
            // Filters on TimeWritten but sorts and prints TimeGenerated; the comparison is strict,
            // so entries written exactly at startTime are left out.
            var sourceDTH = applicationLog.Entries.Cast<EventLogEntry>()
                .Where(entry => entry.Message.Contains("TechHub")&&entry.TimeWritten.CompareTo(startTime)>0)
                .OrderByDescending(entry=>entry.TimeGenerated)
                .Select(entry => $"EVENT HEADER >>> Source: {entry.Source}{Environment.NewLine}" +
                                 $"Time: {entry.TimeGenerated}{Environment.NewLine}" +
                                 $"Type: {entry.EntryType}{Environment.NewLine}" +
                                 $"Category: {entry.Category}{Environment.NewLine}" +
                                 $"Message: {entry.Message}{Environment.NewLine}");
            result.AddRange(sourceDTH);

            // Count re-runs the whole query over the log a second time.
            _log?.Info($"DTH error from Event Viewer collected. Events found:{sourceDTH.Count()}.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect event viewer information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("EVENTS END"));

        return result;
    }

    /// <summary>
    /// Returns content of json files in DTH folders
    /// </summary>
    /// <returns>List DTH json files</returns>
    private IEnumerable<string> GetJsonFilesFromDTHFolder()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("JSON START"));

        try
        {
            // All files are joined into one string added as a single item, so an empty folder
            // still adds one empty line.
            var jsonFileContent = string.Empty;

            string[] jsonFiles = Directory.GetFiles(_dthFolderPath, "*.json");

            foreach (var jsonFile in jsonFiles)
            {
                // A file that cannot be read aborts the loop, and the whole section then holds
                // only the error message.
                jsonFileContent +=
                    $"JSON HEADER >>> {jsonFile}: {Environment.NewLine}{File.ReadAllText(jsonFile)}{Environment.NewLine}";
            }

            result.Add(jsonFileContent);

            _log?.Info($"DTH json files collected. Files found:{jsonFiles.Length}.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect json files information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("JSON END"));

        return result;
    }

    /// <summary>
    /// Returns DTH and core registry keys and values
    /// </summary>
    /// <returns>List DTH registry keys</returns>
    private IEnumerable<string> GetRegistryInfoForCoreSubagentAndDTH()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("DTH REG START"));

        try
        {
            var registryLines = GetRegistryKeysAndValues(_coreRegistryKey);
            registryLines.AddRange(GetRegistryKeysAndValues(_dthRegistryKey));
            result.AddRange(registryLines);

            // The count includes the key path lines, but not the banner lines.
            _log?.Info($"DTH registry information collected. Key and values found: {registryLines.Count()}.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect Torritix registry information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("DTH REG END"));

        return result;
    }

    /// <summary>
    /// Returns information about the system's OOBE
    /// </summary>
    /// <returns>List with the OOBE information</returns>
    private IEnumerable<string> GetSystemOOBEInformation()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("OOBE START"));

        try
        {
            result.Add($"System's Image State: {ReadWindowsImageState()}");
            _log?.Info($"OOBE information collected.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect OOBE information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("OOBE END"));

        return result;
    }

    /// <summary>
    /// Returns information about all the ACLs in the registration keys for the core subagent,
    /// all the RPM plugins and all the bundled subagents
    /// </summary>
    /// <returns>List with the ACLs information</returns>
    private IEnumerable<string> GetACLsForRegisteredSubagentsAndPlugins()
    {
        List<string> result = [];
        result.AddRange(AddSeparator("ACLs START"));

        try
        {
            result.Add($"ACLs HEADER >>> {Environment.NewLine}");

            // Collect info out of all plugins and agents from all registration keys
            CheckRPMRegistrationsACLs(result);
            CheckSubagentRegistrationsACLs(result);
            CheckCoreSubagentPluginsACLs(result);

            _log?.Info($"ACLs information collected.");
        }
        catch (Exception e)
        {
            var message = $"Unable to collect ACLs information: {e.Message}";
            _log?.Error(message);
            result.Add(message);
        }

        result.AddRange(AddSeparator("ACLs END"));

        return result;
    }

    /// <summary>
    /// Returns the value specified by registry key and value name. Review permissions for the user, especially on an admin shell
    /// </summary>
    /// <param name="keyPath">Path for registry key</param>
    /// <param name="valueName">Value name for registry key</param>
    /// <returns>String value retrieved</returns>
    private string GetRegistryValue(string keyPath, string valueName)
    {
        return Registry.GetValue(keyPath, valueName, null) as string ?? string.Empty;
    }

    /// <summary>
    /// Returns specific DTH registry keys, values and subkeys based on the key path
    /// </summary>
    /// <param name="keyPath">Path for base registry key</param>
    /// <returns>String list with keys, values and subkeys values</returns>
    private List<string> GetRegistryKeysAndValues(string keyPath)
    {
        List<string> result = [];
        // Opens with the default view of the process; a missing key returns an empty list without
        // logging.
        var registryKey = Registry.LocalMachine.OpenSubKey(keyPath);
        if (registryKey != null)
        {
            try
            {
                result.Add(keyPath);
                
                // Get registry key values
                foreach (var valueName in registryKey.GetValueNames())
                {
                    // A null value is replaced with an empty string, so every value name gets a
                    // line; binary and multi-string values print their type name, not their
                    // contents.
                    object value = registryKey.GetValue(valueName)?? string.Empty;
                    
                    if (value != null)
                    {
                        result.Add($"\t{valueName}: {value}");
                    }
                }

                // Recursively get registry keys and values
                foreach (var subKeyName in registryKey.GetSubKeyNames())
                {
                    // Depth-first: each subkey's lines follow its parent's values, and one failing
                    // subtree only loses its own lines because it is caught at that level.
                    var subKeyResults = GetRegistryKeysAndValues(keyPath + "\\" + subKeyName);
                    result.AddRange(subKeyResults);
                }
            }
            catch (System.Security.SecurityException e)
            {
                _log?.Error(e.Message);
            }
            catch (Exception e)
            {
                _log?.Error(e.Message);
            }
            finally
            {
                // Disposes each subkey handle as the recursion unwinds.
                registryKey.Dispose();
            }
        }

        return result;
    }

    /// <summary>
    /// To display DTH information, will add a line with stars and the section header in a separate line below
    /// </summary>
    /// <param name="sectionName">Name of the section to separate in the file</param>
    /// <returns>List with information just added</returns>
    private IEnumerable<string> AddSeparator(string sectionName)
    {
        // Three lines, each 100 characters long, with the section name centred in the middle one.
        return new List<string>
        {
            new('*', 100), InsertInTheMiddle(new string('*', 100), sectionName), new('*', 100)
        };
    }

    /// <summary>
    /// Inserts a string in the middle of another string
    /// </summary>
    /// <param name="originalString">String to be added the other string in the middle</param>
    /// <param name="stringToInsert">String to be added to the other string in the middle</param>
    /// <returns>String with new section</returns>
    private string InsertInTheMiddle(string originalString, string stringToInsert)
    {
        // Example: length 100 and "OOBE START" of length 10 gives 50 - 5 = 45, so the name fills
        // indexes 45 to 54 and the line stays 100 long; a name over 100 characters makes Substring
        // throw.
        int insertPosition = (originalString.Length / 2) - (stringToInsert.Length / 2);

        return originalString.Substring(0, insertPosition) +
               stringToInsert +
               originalString.Substring(insertPosition + stringToInsert.Length);
    }

    /// <summary>
    /// Return OOBE status
    /// </summary>
    /// <returns>Value of variable or an error message</returns>
    private string ReadWindowsImageState()
    {
        string result = "<UNKNOWN>";
        // programmatically detect if OOBE still in progress
        using (RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
        {
            if (localMachineKey == null)
            {
                result = "Unable to collect OOBE information, because LocalMachine 64-bit registry key is null.";
                _log?.Error(result);
                return result;
            }

            using (RegistryKey subKey = localMachineKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Setup\State"))
            {
                if (subKey == null)
                {
                    result = "Unable to collect OOBE information, because SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Setup\\State registry key is null.";
                    _log?.Error(result);
                    return result;
                }

                // A non-string value also ends up null here and is reported as null.
                result = subKey.GetValue("ImageState") as string;

                if (result == null)
                {
                    result = "Unable to collect OOBE information, because ImageState registry value is null.";
                    _log?.Error(result);
                    return result;
                }
            }
        }
        
        return result;
    }

    /// <summary>
    /// Check ACLs for files and directories in folders that are registered by RPM clients
    /// </summary>
    /// <param name="result">String list with information collected</param>
    private void CheckRPMRegistrationsACLs(List<string> result)
    {
        // Check RPM registrations
        var registryKey = @"SOFTWARE\Torritix\Torritix TechHub\RPMRegistration";
        using var rpmRegistrationKey = Registry.LocalMachine.OpenSubKey(registryKey);

        if (rpmRegistrationKey == null)
        {
            var message = $"Unable to collect ACLs information, because RPMRegistration key not found.";
            _log?.Error(message);
            result.Add(message);
            return;
        }

        // A single checker instance is shared by every registration in this section.
        var aclChecker = new AclChecker();

        // Loop through all child keys in RPMRegistration
        foreach (var childKey in rpmRegistrationKey.GetSubKeyNames())
        {
            result.Add($"RPM HEADER >>> key: {childKey}");
            // Only values under PublishingAssemblies are checked; a subkey without it adds a
            // message and is skipped.
            var rpmKeyPath = $@"SOFTWARE\Torritix\Torritix TechHub\RPMRegistration\{childKey}\PublishingAssemblies";
            using var childRegistryKey = Registry.LocalMachine.OpenSubKey(rpmKeyPath);

            if (childRegistryKey == null)
            {
                var message = $"Unable to collect ACLs information from key '{rpmKeyPath}', because key was not found.";
                result.Add(message);
                continue;
            }

            // Loop through all values in child key
            foreach (var valueName in childRegistryKey.GetValueNames())
            {
                var filePath = childRegistryKey.GetValue(valueName) as string;

                if (string.IsNullOrEmpty(filePath))
                {
                    // The unnamed default value appears in GetValueNames as an empty name, which
                    // is why it shows up here.
                    var message = $"Unable to collect ACLs information from value '{valueName}', because it is null or empty, or not a string, maybe <DEFAULT>.";
                    result.Add(message);
                    continue;
                }

                // The file check always runs, even when the directory check below is skipped.
                var fileIsCompliant = !aclChecker.ContainsUnprivilegedWriteAccess(new FileInfo(filePath));
                // Stays false when there is no directory path, so the report shows non-compliant
                // rather than unknown.
                bool directoryIsCompliant = false;
                var directoryPath = Path.GetDirectoryName(filePath);

                if (string.IsNullOrEmpty(directoryPath))
                {
                    var message = $"Unable to collect ACLs directory information from value '{valueName}', because {filePath} is not a valid path.";
                    result.Add(message);
                }
                else
                {
                    directoryIsCompliant = !aclChecker.ContainsUnprivilegedWriteAccess(new DirectoryInfo(directoryPath));
                }

                result.Add($"{rpmKeyPath}\\{valueName}{Environment.NewLine}\tAssembly: {filePath}{Environment.NewLine}\tFile ACL Compliant: {fileIsCompliant}{Environment.NewLine}\tDirectory ACL Compliant: {directoryIsCompliant}{Environment.NewLine}");
            }
        }
    }

    /// <summary>
    /// Check ACLs for files and directories in folders that are registered by subagents
    /// </summary>
    /// <param name="result">String list with information collected</param>
    private void CheckSubagentRegistrationsACLs(List<string> result)
    {
        // Check agent registrations
        var registryKey = @"SOFTWARE\Torritix\Torritix TechHub\AgentRegistration";
        using var agentRegistrationKey = Registry.LocalMachine.OpenSubKey(registryKey);

        if (agentRegistrationKey == null)
        {
            var message = $"Unable to collect ACLs information, because AgentRegistration key not found.";
            _log?.Error(message);
            result.Add(message);
            return;
        }

        result.Add(Environment.NewLine);
        var aclChecker = new AclChecker();

        // Loop through all child keys in AgentRegistration
        foreach (var childKey in agentRegistrationKey.GetSubKeyNames())
        {
            result.Add($"AGENT HEADER >>> key: {childKey}");
            // Full HKEY path with a trailing backslash, as Registry.GetValue requires a hive
            // prefix.
            var agentKeyPath = $@"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\Torritix TechHub\AgentRegistration\{childKey}\";
            var filePath = GetRegistryValue(agentKeyPath, "ExecutablePath");

            if (string.IsNullOrEmpty(filePath))
            {
                var message = $"Unable to collect ACLs information from value '{agentKeyPath}' executable path, because '{filePath}' is null or empty.";
                result.Add(message);
                continue;
            }

            var fileIsCompliant = !aclChecker.ContainsUnprivilegedWriteAccess(new FileInfo(filePath));
            bool directoryIsCompliant = false;
            var directoryPath = Path.GetDirectoryName(filePath);

            if (string.IsNullOrEmpty(directoryPath))
            {
                var message = $"Unable to collect ACLs directory information from value '{agentKeyPath}', because {filePath} is not a valid path.";
                result.Add(message);
            }
            else
            {
                directoryIsCompliant = !aclChecker.ContainsUnprivilegedWriteAccess(new DirectoryInfo(directoryPath));
            }

            result.Add($"{agentKeyPath}{Environment.NewLine}\tExecutablePath: {filePath}{Environment.NewLine}\tFile ACL Compliant: {fileIsCompliant}{Environment.NewLine}\tDirectory ACL Compliant: {directoryIsCompliant}{Environment.NewLine}");
        }
    }

    /// <summary>
    /// Check ACLs for files and directories in folders that are registered by plugins in CS
    /// </summary>
    /// <param name="result">String list with information collected</param>
    private void CheckCoreSubagentPluginsACLs(List<string> result)
    {
        // Check core subagent plugin registrations
        var registryKey = @"SOFTWARE\Torritix\CoreServices.Client\AgentPlugins";
        using var pluginRegistrationKey = Registry.LocalMachine.OpenSubKey(registryKey);

        if (pluginRegistrationKey == null)
        {
            var message = $"Unable to collect ACLs information, because CoreServices.Client's AgentPlugins key not found.";
            _log?.Error(message);
            result.Add(message);
            return;
        }

        result.Add(Environment.NewLine);
        var aclChecker = new AclChecker();

        // Loop through all child keys in AgentPlugins
        foreach (var childKey in pluginRegistrationKey.GetSubKeyNames())
        {
            result.Add($"CORE HEADER >>> key: {childKey}");
            var pluginKeyPath = $@"HKEY_LOCAL_MACHINE\SOFTWARE\Torritix\CoreServices.Client\AgentPlugins\{childKey}\";
            var fullPath = GetRegistryValue(pluginKeyPath, "DllPath");

            if (string.IsNullOrEmpty(fullPath))
            {
                var message = $"Unable to collect ACLs information from value '{pluginKeyPath}' DLL path, because '{fullPath}' is null or empty.";
                result.Add(message);
                continue;
            }

            // Plugins get only a directory check; no file check is made for DllPath.
            bool directoryIsCompliant = false;
            var directoryPath = Path.GetDirectoryName(fullPath);

            if (string.IsNullOrEmpty(directoryPath))
            {
                var message = $"Unable to collect ACLs directory information from value '{pluginKeyPath}', because {fullPath} is not a valid path.";
                result.Add(message);
            }
            else
            {
                directoryIsCompliant = !aclChecker.ContainsUnprivilegedWriteAccess(new DirectoryInfo(directoryPath));
            }

            // The label says ExecutablePath although the value is read from DllPath.
            result.Add($"{pluginKeyPath}{Environment.NewLine}\tExecutablePath: {fullPath}{Environment.NewLine}\tDirectory ACL Compliant: {directoryIsCompliant}{Environment.NewLine}");
        }
    }

    /// <summary>
    /// Loops through all entries in the given Uninstall registry key to list the Torritix and Cyberel applications
    /// </summary>
    /// <param name="registryKey">Path of the Uninstall registry key</param>
    /// <returns>List with the applications found</returns>
    private List<string> ListTORRITIXApplicationsFromRegistry(string registryKey)
    {
        List<string> apps = [];

        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKey))
        {
            if (key == null)
            {
                return apps;
            }

            List<string> companies = [ "Torritix", "Cyberel" ];

            foreach (var subkeyName in key.GetSubKeyNames())
            {
                using (RegistryKey subkey = key.OpenSubKey(subkeyName))
                {
                    string displayName = subkey?.GetValue("DisplayName") as string;
                    string displayVersion = subkey?.GetValue("DisplayVersion") as string;
                    string publisher = subkey?.GetValue("Publisher") as string;
                    string installDate = subkey?.GetValue("InstallDate") as string;

                    // Case-sensitive substring match on either DisplayName or Publisher; a null
                    // field prints as empty in the line below.
                    if ((!string.IsNullOrEmpty(displayName) && companies.Any(displayName.Contains)) ||
                        (!string.IsNullOrEmpty(publisher) && companies.Any(publisher.Contains)))
                    {
                        apps.Add("LINE HEADER >>> Name: " + displayName + ", Publisher: " + publisher + ", Version: " + displayVersion + ", InstallDate: " + installDate);
                    } 
                }
            }
        }

        return apps;
    }
}
