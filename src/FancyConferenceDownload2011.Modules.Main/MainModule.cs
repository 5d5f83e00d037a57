/*
 * A composite-application module that, in Initialize, resolves the sessions view model, builds and
 * binds its view, and registers that view with the sessions region. It registers three conference
 * download view models with the downloads region as factory delegates. The region manager calls
 * each factory to get the view model, and each one is built from a scraper resolved by name plus
 * the shared notification service. The constructor stores the injected services in public
 * properties, and Initialize and the factories read them from there.
 */
using System.Windows.Controls;
using Caliburn.PresentationFramework.ApplicationModel;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Regions;
using CommonServiceLocator;
using FancyConferenceDownload2011.Modules.Main.ViewModels;
using FancyConferenceDownload2011.Modules.Main.Views;
using FancyConferenceDownload2011.Domain.Contracts;

namespace FancyConferenceDownload2011.Modules.Main {
    public class MainModule : IModule {

        public IServiceLocator ServiceLocator{ get; set; }
        public IRegionManager RegionManager { get; set; }
        public IBinder Binder {get;set;}
        public IViewStrategy ViewStrategy { get; set; }

        public MainModule(
            IServiceLocator serviceLocator,
            IRegionManager regionManager,
            IBinder binder,
            IViewStrategy viewStrategy) {

            ServiceLocator = serviceLocator;
            RegionManager = regionManager;
            Binder = binder;
            ViewStrategy = viewStrategy;
        }

        public void Initialize() {
            var viewModel = ServiceLocator.GetInstance<ISessionsViewModel>();
            // The cast uses 'as', so a view that is not a UserControl arrives at Bind and at the
            // region as null.
            var sessionsView = ViewStrategy.GetView(viewModel, null, null) as UserControl;
            Binder.Bind(viewModel, sessionsView, null);

            // The lambda returns the instance built and bound above, so every call hands the
            // region that same view rather than a new one.
            RegionManager.RegisterViewWithRegion("SessionsRegion", () => sessionsView);
            // Three view models share the downloads region, registered in the order Build, Mix,
            // Pdc.
            RegionManager.RegisterViewWithRegion("DownloadsRegion", CreateBuildDownloader);
            RegionManager.RegisterViewWithRegion("DownloadsRegion", CreateMixDownloader);
            RegionManager.RegisterViewWithRegion("DownloadsRegion", CreatePdcDownloader);
        }

        private BuildDownloadsViewModel CreateBuildDownloader() {
            // Scrapers are resolved by registration name, and each downloader gets the scraper for
            // its own conference.
            var sessionBuildScraper = ServiceLocator.GetInstance<ISessionScraper>("BuildWindowsSessionScraper");
            var showNotification = ServiceLocator.GetInstance<IShowNotification>();
            return new BuildDownloadsViewModel(sessionBuildScraper, showNotification);
        }

        private MixDownloadsViewModel CreateMixDownloader() {
            return new MixDownloadsViewModel(ServiceLocator.GetInstance<ISessionScraper>("MixSessionScraper"), ServiceLocator.GetInstance<IShowNotification>());
        }

        private PdcDownloadsViewModel CreatePdcDownloader() {
            return new PdcDownloadsViewModel(ServiceLocator.GetInstance<ISessionScraper>("PdcSessionScraper"), ServiceLocator.GetInstance<IShowNotification>());
        }
    }
}
