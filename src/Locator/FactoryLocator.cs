/*
 * Current calls the provider set with SetLocationProvider on every access, and falls back to one
 * shared default ServiceLocator when none is set.
 */
using System;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Maps.Plugins.Services.ServiceLocator;

namespace Maps.Avizo.Common.Locator
{
    /// <summary>
    /// A locator for factory-specific services.
    /// </summary>
    public class FactoryLocator
    {
        private static readonly IPluginsServiceLocator defaultProvider = new ServiceLocator();

        /// <summary>
        /// Setting this to null restores the default locator.
        /// </summary>
        private static Func<IPluginsServiceLocator> locationProvider;

        public static IPluginsServiceLocator Current
        {
            get
            {
                if(locationProvider == null) return defaultProvider;

                return locationProvider();
            }

        }

        public static void SetLocationProvider(Func<IPluginsServiceLocator> locationProvider)
        {
            FactoryLocator.locationProvider = locationProvider;
        }
    }
}
