// Stand-in for the maker's Torritix.Client.Framework log interface: the calls that src makes.
namespace Torritix.Client.Framework.Common;

public interface ILog
{
    void Trace(string message);

    void Info(string message);

    void Warning(string message);

    void Warning(Exception exception, string message);

    void Error(string message);
}
