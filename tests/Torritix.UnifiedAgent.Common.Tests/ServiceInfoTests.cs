/*
 * Checks that ServiceInfo.Instance returns the same object each time and that a start type set
 * through it reads back unchanged.
 */
using Torritix.Client.Framework.Interfaces.ServiceInfo;
using Xunit;

namespace Torritix.UnifiedAgent.Common.Tests;

public class ServiceInfoTests
{
    [Fact]
    public void InstanceIsOneObjectThatKeepsItsStartType()
    {
        ServiceInfo.Instance.ServiceStartType = ServiceStartType.Disabled;

        Assert.Same(ServiceInfo.Instance, ServiceInfo.Instance);
        Assert.Equal(ServiceStartType.Disabled, ServiceInfo.Instance.ServiceStartType);
    }
}
