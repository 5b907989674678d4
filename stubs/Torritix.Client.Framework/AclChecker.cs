// Stand-in for the maker's Torritix.Client.Framework ACL checker. Mono has no ACLs, so this reads the
// Unix mode of the path through Mono.Posix instead.
using Mono.Unix;

namespace Torritix.Client.Framework.Security;

public class AclChecker
{
    /// <summary>
    /// True when anyone but root can write the path: the owner-write bit of an owner other than root,
    /// the group-write bit of a group other than root, or the other-write bit. A missing path throws.
    /// </summary>
    public bool ContainsUnprivilegedWriteAccess(FileSystemInfo path)
    {
        var info = UnixFileSystemInfo.GetFileSystemEntry(path.FullName);
        var mode = info.FileAccessPermissions;

        return (info.OwnerUserId != 0 && mode.HasFlag(FileAccessPermissions.UserWrite)) ||
               (info.OwnerGroupId != 0 && mode.HasFlag(FileAccessPermissions.GroupWrite)) ||
               mode.HasFlag(FileAccessPermissions.OtherWrite);
    }
}
