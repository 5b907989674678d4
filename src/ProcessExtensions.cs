namespace Torritix.UnifiedAgent.Common
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using Torritix.Client.Framework.Common;

    /// <summary>
    /// Extension methods for <see cref="Process"/>.
    /// </summary>
    public static class ProcessExtensions
    {
        /// <summary>
        /// Gets the filename of the image that this <paramref name="process"/> is running.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="log">Optional log.</param>
        /// <returns>The full path of the image or empty if it could not to be determined.</returns>
        public static string GetProcessName(this IProcessWrapper process, CancellationToken cancellationToken, ILog log = null)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }

            // Cancellation is checked before any lookup is attempted.
            cancellationToken.ThrowIfCancellationRequested();

            // Before calling QueryFullProcessImageName, we try using the .Net API which is (in theory) faster.
            string processName = string.Empty;
            // Any exception from the .NET lookup is logged and swallowed so the native lookup
            // still runs; processName stays empty in that case.
            try
            {
                if (process.MainModule != null)
                {
                    processName = process.MainModule.FileName;
                }

                if (!string.IsNullOrEmpty(processName))
                {
                    // If the returned values not an .exe file then we are looking at the wrong process.
                    // We need to use the native API to find the correct one.
                    if (string.Equals(Path.GetExtension(processName), ".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        log?.Trace($"GetProcessName - Found process name via .Net API. Name: \"{processName}\"");
                    }
                    else
                    {
                        log?.Warning($"GetProcessName - Process name via .Net API returned a non-exe filename. Name: \"{processName}\"");
                        // A non-exe result is discarded so that it can never be returned, leaving
                        // only the native result.
                        processName = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                log?.Warning(ex, "GetProcessName - Exception looking up process name via .Net API.");
            }

            // P/Invoke to QueryFullProcessImageName.
            StringBuilder sb = new StringBuilder(2048);
            // Passes the buffer capacity plus one as the in/out size, so the stated size is one
            // character larger than the buffer's capacity.
            int size = sb.Capacity + 1;
            string path = string.Empty;
            // A zero flags value asks for the Win32 path format. This runs even when the .NET
            // lookup succeeded, so both results can be compared below.
            if (SafeNativeMethods.QueryFullProcessImageName(process.Handle, 0x0, sb, ref size))
            {
                path = sb.ToString();
                if (string.Equals(Path.GetExtension(path), ".exe", StringComparison.InvariantCultureIgnoreCase))
                {
                    log?.Trace($"GetProcessName - Found process name via PInvoke. Name: \"{path}\"");
                }
                else
                {
                    log?.Warning($"GetProcessName - Process name via PInvoke returned a non-exe filename. Name: \"{path}\"");
                    // Applies the same ".exe" rule as the .NET branch, so both sources are
                    // filtered identically before they are compared.
                    path = string.Empty;
                }
            }
            else
            {
                // This must be read straight after the failed call, before any other call can
                // overwrite the last error.
                int error = Marshal.GetLastWin32Error();
                log?.Warning($"{nameof(GetProcessName)} - Unable to get process name via PInvoke returning Empty - {error}");
            }

            // Checked again after both lookups, so a cancellation made during them throws instead
            // of returning a name.
            cancellationToken.ThrowIfCancellationRequested();

            // At this point we will have 0-2 non-empty strings.
            // If 2 then we will log if they don't match (but return the one from .net)
            // If 1 then return whichever is not empty.
            // If 0 then return empty.
            if (!string.IsNullOrEmpty(processName) && !string.IsNullOrEmpty(path))
            {
                // A mismatch is only logged, never thrown, and the comparison ignores case.
                if (!string.Equals(processName, path, StringComparison.InvariantCultureIgnoreCase))
                {
                    log?.Warning($"GetProcessName - .Net API did not match native API. We will use .Net API.\"{processName}\" vs \"{path}\"");
                }

                return processName;
            }

            if (!string.IsNullOrEmpty(processName))
            {
                return processName;
            }

            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }

            return string.Empty;
        }
    }
}
