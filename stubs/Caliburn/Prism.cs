// A plain stand-in for Caliburn 1's Composite Application Library (Prism 2) integration, which no registry serves:
// the region manager and the modules of a catalog, as this program uses them.
using Caliburn.Core;
using Caliburn.Core.Metadata;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;

namespace Caliburn.Prism
{
    public static class CompositeConfiguration
    {
        public static CoreConfiguration WithCompositeApplicationLibrary(this CoreConfiguration configuration)
        {
            configuration.Registrations.Add(() => configuration.Container.Register(typeof(IRegionManager), typeof(RegionManager)));
            return configuration;
        }

        /// <summary>Registers each module and the classes of its assembly marked [Singleton(typeof(X))] under X; at the start, initializes each module.</summary>
        public static CoreConfiguration WithModuleCatalog(this CoreConfiguration configuration, ModuleCatalog catalog)
        {
            configuration.Registrations.Add(() =>
            {
                foreach (var module in catalog.Modules)
                {
                    configuration.Container.Register(module, module);
                    foreach (var type in module.Assembly.GetTypes())
                    {
                        foreach (SingletonAttribute singleton in type.GetCustomAttributes(typeof(SingletonAttribute), false))
                        {
                            configuration.Container.Register(singleton.Service, type);
                        }
                    }
                }
            });
            configuration.StartActions.Add(() =>
            {
                foreach (var module in catalog.Modules)
                {
                    ((IModule)configuration.Container.GetInstance(module)).Initialize();
                }
            });
            return configuration;
        }
    }
}
