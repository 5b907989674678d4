namespace Torritix.UnifiedAgent.Common
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// Native methods used by <see cref="ProcessExtensions"/>.
    /// </summary>
    internal static class SafeNativeMethods
    {
        /// <summary>
        /// Retrieves the full name of the executable image for the specified process.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool QueryFullProcessImageName(IntPtr hProcess, int dwFlags, StringBuilder lpExeName, ref int lpdwSize);
    }
}
