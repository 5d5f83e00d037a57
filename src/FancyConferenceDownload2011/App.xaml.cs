/*
 * Builds a Castle Windsor container, registers the shell presenter and domain services in it, and
 * then starts Caliburn on top of it with Prism module loading. Caliburn resolves its services and
 * these components through the adapter and the common service locator, so all registration has to
 * finish before Start runs. During start, CreateShell shows the shell presenter through the window
 * manager.
 */
using System;
using System.Windows;
using Caliburn.Container;
using Caliburn.Core;
using Caliburn.PresentationFramework;
using Caliburn.PresentationFramework.ApplicationModel;
using Caliburn.Prism;
using FancyConferenceDownload2011.Presenters;
using Microsoft.Practices.Composite.Modularity;
using FancyConferenceDownload2011.Modules.Main;
using FancyConferenceDownload2011.Views;
using FancyConferenceDownload2011.Domain.Services;
using FancyConferenceDownload2011.Domain.Services.Download;
using FancyConferenceDownload2011.Domain.Contracts;

using CommonServiceLocator;
using Caliburn.Castle;
using Castle.Windsor;
using Castle.Facilities.Logging;

namespace FancyConferenceDownload2011
{
    /// <summary>
    /// App.xaml init point
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// These names identify the three ISessionScraper registrations, so a particular scraper
        /// can be picked out by name.
        /// </summary>
        private const string PDC_SESSION_SCRAPPER = "PdcSessionScraper";
        private const string BUILD_SESSION_SCRAPPER = "BuildWindowsSessionScraper";
        private  string MIX_SESSION_SCRAPPER = "MixSessionScraper";
        public App()
        {
            var container = new WindsorContainer();
            var adapter = new WindsorAdapter(container);
            container.AddFacility<LoggingFacility>(f => f.LogUsing<Castle.Core.Logging.TraceLoggerFactory>());

            // ShellPresenter is registered as both its own type and IShowNotification. Under
            // Windsor's default singleton lifestyle, resolving either one returns the same
            // instance.
            container.Register(
                Castle.MicroKernel.Registration.Component.For<ShellPresenter, IShowNotification>().
                    ImplementedBy<ShellPresenter>(),
                    Castle.MicroKernel.Registration.Component.For<ISessionScraper>().ImplementedBy<BuildWindowsSessionScraper>().Named(BUILD_SESSION_SCRAPPER),
                    Castle.MicroKernel.Registration.Component.For<ISessionScraper>().ImplementedBy<MixSessionScraper>().Named(MIX_SESSION_SCRAPPER),
                    Castle.MicroKernel.Registration.Component.For<ISessionScraper>().ImplementedBy<PdcSessionScraper>().Named(PDC_SESSION_SCRAPPER),
                    Castle.MicroKernel.Registration.Component.For<IDownloadTaskFactory>().ImplementedBy<DownloadTaskFactory>(),
                Castle.MicroKernel.Registration.Component.For<IDownloaderConfiguration>().ImplementedBy<DownloaderConfigurationService>());
                
            
            // Passing the adapter makes Caliburn resolve its own services and the components above
            // through Windsor.
            CaliburnFramework.ConfigureCore(adapter)
                .AfterStart(() =>
                {
                    // The cast assumes the registered IBinder is Caliburn's DefaultBinder.
                    // Conventions are switched on only after start, once the framework's services
                    // exist.
                    var binder = (DefaultBinder)ServiceLocator.Current.GetInstance<IBinder>();
                    binder.EnableMessageConventions();
                    binder.EnableBindingConventions();
                })
                .WithPresentationFramework(CreateShell)
                .WithCompositeApplicationLibrary()
                .WithModuleCatalog(new ModuleCatalog().AddModule(typeof(MainModule)))
                .Start();
        }

        /// <summary>
        /// The presentation framework calls this to obtain the shell. It shows ShellPresenter
        /// through the window manager and returns MainWindow, which WPF sets to the first window
        /// opened.
        /// </summary>
        private DependencyObject CreateShell()
        {
            ServiceLocator.Current.GetInstance<IWindowManager>().Show(ServiceLocator.Current.GetInstance<ShellPresenter>(), null, ExecuteShutdownModel);
            return MainWindow;
        }

        /// <summary>
        /// This shutdown callback is handed to the window manager. It invokes completed at once, so
        /// closing the shell is never held back.
        /// </summary>
        static void ExecuteShutdownModel(ISubordinate subordinate, Action completed)
        {
            completed.Invoke();
        }
    }
}
