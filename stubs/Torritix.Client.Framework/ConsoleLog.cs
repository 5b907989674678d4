// Stand-in for a log of the maker's Torritix.Client.Framework: writes each call as one console line.
namespace Torritix.Client.Framework.Common;

public class ConsoleLog : ILog
{
    public void Trace(string message) => Write("TRACE", message);

    public void Info(string message) => Write("INFO", message);

    public void Warning(string message) => Write("WARNING", message);

    public void Warning(Exception exception, string message) => Write("WARNING", $"{message} {exception.Message}");

    public void Error(string message) => Write("ERROR", message);

    private static void Write(string level, string message) => Console.WriteLine($"{level}: {message}");
}
