// A plain stand-in for Caliburn 1's core, which no registry serves: the framework's start over a container,
// the Windsor adapter and the Singleton attribute, as this program uses them.
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Container;
using CommonServiceLocator;

namespace Caliburn.Container
{
    /// <summary>The container that the framework registers its services in and resolves them from.</summary>
    public interface IContainer : IServiceLocator
    {
        void Register(Type service, Type implementation);
        void RegisterInstance(Type service, object instance);
    }
}

namespace Caliburn.Castle
{
    using global::Castle.MicroKernel.Registration;
    using global::Castle.Windsor;

    public class WindsorAdapter : ServiceLocatorImplBase, IContainer
    {
        private readonly IWindsorContainer _container;

        public WindsorAdapter(IWindsorContainer container)
        {
            _container = container;
        }

        public void Register(Type service, Type implementation)
        {
            _container.Register(Component.For(service).ImplementedBy(implementation));
        }

        public void RegisterInstance(Type service, object instance)
        {
            _container.Register(Component.For(service).Instance(instance));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? _container.Resolve(serviceType) : _container.Resolve(key, serviceType);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.ResolveAll(serviceType).Cast<object>();
        }
    }
}

namespace Caliburn.Core
{
    public static class CaliburnFramework
    {
        public static CoreConfiguration ConfigureCore(IContainer container)
        {
            return new CoreConfiguration(container);
        }
    }

    public class CoreConfiguration
    {
        internal readonly List<Action> Registrations = new List<Action>();
        internal readonly List<Action> AfterStartActions = new List<Action>();
        internal readonly List<Action> StartActions = new List<Action>();

        public CoreConfiguration(IContainer container)
        {
            Container = container;
        }

        public IContainer Container { get; private set; }

        public CoreConfiguration AfterStart(Action action)
        {
            AfterStartActions.Add(action);
            return this;
        }

        /// <summary>
        /// Makes the container the service locator and registers it, registers the services of the configured parts,
        /// runs the after-start actions, then starts the parts (the shell, then the modules).
        /// </summary>
        public void Start()
        {
            ServiceLocator.SetLocatorProvider(() => Container);
            Container.RegisterInstance(typeof(IServiceLocator), Container);
            Registrations.ForEach(action => action());
            AfterStartActions.ForEach(action => action());
            StartActions.ForEach(action => action());
        }
    }
}

namespace Caliburn.Core.Metadata
{
    /// <summary>Registers the class that it marks, as one instance, under the service it names.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SingletonAttribute : Attribute
    {
        public SingletonAttribute(Type service)
        {
            Service = service;
        }

        public Type Service { get; private set; }
    }
}
