/*
 * Tests GetProcessName on ProcessWrapper. A copied sleep binary named .exe returns its full image
 * path, the test host's own image returns an empty name, and a null wrapper or a cancelled token
 * throws.
 */
using System.Diagnostics;
using Torritix.Client.Framework.Common;
using Xunit;

namespace Torritix.UnifiedAgent.Common.Tests;

public class ProcessExtensionsTests
{
    [Fact]
    public void ReturnsTheImagePathOfARunningExe()
    {
        var image = Path.Combine(Path.GetTempPath(), $"sleep-{Guid.NewGuid():N}.exe");
        // A unique .exe name gives a known path to compare against. The sleep of 30 seconds keeps
        // the process alive until the finally block kills it.
        File.Copy("/bin/sleep", image);
        Process.Start("chmod", $"+x {image}").WaitForExit();

        using var process = Process.Start(image, "30");
        try
        {
            Assert.Equal(image, new ProcessWrapper(process).GetProcessName(CancellationToken.None));
        }
        finally
        {
            process.Kill();
            process.WaitForExit();
            File.Delete(image);
        }
    }

    [Fact]
    public void AnImageThatIsNoExeGivesAnEmptyName()
    {
        Assert.Equal(string.Empty, new ProcessWrapper(Process.GetCurrentProcess()).GetProcessName(CancellationToken.None));
    }

    [Fact]
    public void ANullProcessOrACancelledTokenThrows()
    {
        Assert.Throws<ArgumentNullException>(() => ((IProcessWrapper)null).GetProcessName(CancellationToken.None));
        Assert.Throws<OperationCanceledException>(() => new ProcessWrapper(Process.GetCurrentProcess()).GetProcessName(new CancellationToken(true)));
    }
}
