// Stand-in for the maker's Torritix.Client.Framework process wrapper: the members that src reads.
using System.Diagnostics;

namespace Torritix.Client.Framework.Common;

public interface IProcessWrapper
{
    ProcessModule MainModule { get; }

    IntPtr Handle { get; }
}
