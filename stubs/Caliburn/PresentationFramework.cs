// A plain stand-in for Caliburn 1's presentation framework, which no registry serves: presenters, the view of a model
// found by its name, binding and windows, as this program uses them.
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using Caliburn.Core;
using Caliburn.PresentationFramework.ApplicationModel;

namespace Caliburn.PresentationFramework
{
    public static class PresentationFrameworkConfiguration
    {
        public static CoreConfiguration WithPresentationFramework(this CoreConfiguration configuration, Func<DependencyObject> createShell)
        {
            configuration.Registrations.Add(() =>
            {
                configuration.Container.Register(typeof(IBinder), typeof(DefaultBinder));
                configuration.Container.Register(typeof(IViewStrategy), typeof(DefaultViewStrategy));
                configuration.Container.Register(typeof(IWindowManager), typeof(DefaultWindowManager));
            });
            configuration.StartActions.Add(() => createShell());
            return configuration;
        }
    }
}

namespace Caliburn.PresentationFramework.ApplicationModel
{
    public class Presenter : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChangedEventImmediately(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual void ViewLoaded(object view, object context)
        {
        }
    }

    public class MultiPresenter : Presenter
    {
    }

    public interface ISubordinate
    {
    }

    public interface IBinder
    {
        void Bind(object model, DependencyObject view, object context);
    }

    /// <summary>Makes the model the view's DataContext and tells a presenter when its view has loaded.</summary>
    public class DefaultBinder : IBinder
    {
        public bool MessageConventionsEnabled { get; private set; }
        public bool BindingConventionsEnabled { get; private set; }

        /// <summary>
        /// In this stub, EnableMessageConventions and EnableBindingConventions only set their
        /// flags, and Bind never reads those flags, so no conventions are applied when a view is
        /// bound. In Caliburn itself, turning these on makes the binder wire actions and bindings
        /// by naming convention.
        /// </summary>
        public void EnableMessageConventions()
        {
            MessageConventionsEnabled = true;
        }

        public void EnableBindingConventions()
        {
            BindingConventionsEnabled = true;
        }

        public void Bind(object model, DependencyObject view, object context)
        {
            var element = (FrameworkElement)view;
            var presenter = model as Presenter;
            element.DataContext = model;
            if (presenter != null)
            {
                element.Loaded += (sender, e) => presenter.ViewLoaded(view, context);
            }
        }
    }

    public interface IViewStrategy
    {
        DependencyObject GetView(object model, DependencyObject displayLocation, object context);
    }

    /// <summary>The view of X.ViewModels.YViewModel or X.Presenters.YPresenter is X.Views.YView, in the model's assembly or the entry assembly.</summary>
    public class DefaultViewStrategy : IViewStrategy
    {
        public DependencyObject GetView(object model, DependencyObject displayLocation, object context)
        {
            var modelType = model.GetType();
            var name = Regex.Replace(modelType.FullName.Replace(".ViewModels.", ".Views.").Replace(".Presenters.", ".Views."), "(ViewModel|Presenter)$", "View");
            var viewType = modelType.Assembly.GetType(name) ?? Assembly.GetEntryAssembly().GetType(name, true);
            return (DependencyObject)Activator.CreateInstance(viewType);
        }
    }

    public interface IWindowManager
    {
        /// <param name="handleShutdownModel">Asked, when the window closes, about subordinates that would keep it open; no presenter here has any.</param>
        void Show(object rootModel, object context, Action<ISubordinate, Action> handleShutdownModel);
    }

    public class DefaultWindowManager : IWindowManager
    {
        private readonly IViewStrategy _viewStrategy;
        private readonly IBinder _binder;

        public DefaultWindowManager(IViewStrategy viewStrategy, IBinder binder)
        {
            _viewStrategy = viewStrategy;
            _binder = binder;
        }

        public void Show(object rootModel, object context, Action<ISubordinate, Action> handleShutdownModel)
        {
            var window = (Window)_viewStrategy.GetView(rootModel, null, context);
            _binder.Bind(rootModel, window, context);
            window.Show();
        }
    }
}
