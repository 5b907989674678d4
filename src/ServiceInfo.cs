/*
 * Keeps one process-wide ServiceInfo, created on first read of Instance, holding a start type any
 * caller can read or change.
 */
using System;

namespace Torritix.UnifiedAgent.Common
{
    public sealed class ServiceInfo
    {
        /// <summary>
        /// Lazy's default thread-safe mode runs this factory only once, even when threads race on
        /// first access.
        /// </summary>
        private static readonly Lazy<ServiceInfo> lazy = new Lazy<ServiceInfo>(() =>
            {
                return new ServiceInfo();
            });

        public static ServiceInfo Instance { get { return lazy.Value; } }
        private ServiceInfo()
        {

        }

        public Torritix.Client.Framework.Interfaces.ServiceInfo.ServiceStartType ServiceStartType
        {
            get;
            set;
        }
    }
}
