// Stand-in for the maker's Torritix.Client.Framework service start type.
namespace Torritix.Client.Framework.Interfaces.ServiceInfo;

/// <summary>
/// A Windows service's start types, numbered as Windows numbers them.
/// </summary>
public enum ServiceStartType
{
    Boot = 0,
    System = 1,
    Automatic = 2,
    Manual = 3,
    Disabled = 4,
}
