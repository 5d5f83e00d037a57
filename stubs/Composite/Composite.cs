// A plain stand-in for the Composite Application Library (Prism 2, "Composite"), which no registry serves:
// only the modules, regions and command that this program uses.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public class ModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        /// <summary>
        /// Modules here are plain types, kept in the order they were added, whereas Prism 2's
        /// catalog yields ModuleInfo entries.
        /// </summary>
        public IEnumerable<Type> Modules
        {
            get { return _modules; }
        }

        public ModuleCatalog AddModule(Type moduleType)
        {
            _modules.Add(moduleType);
            return this;
        }
    }
}

namespace Microsoft.Practices.Composite.Regions
{
    public interface IRegionManager
    {
        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
    }

    /// <summary>
    /// Shows what is registered with a region in each control whose attached RegionName is that region's name:
    /// the content of a ContentControl, an item of an ItemsControl (a TabControl), whichever of the two comes first.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        private static readonly Dictionary<string, List<Func<object>>> Views = new Dictionary<string, List<Func<object>>>();
        private static readonly Dictionary<string, List<DependencyObject>> Controls = new Dictionary<string, List<DependencyObject>>();

        public static string GetRegionName(DependencyObject control)
        {
            return (string)control.GetValue(RegionNameProperty);
        }

        public static void SetRegionName(DependencyObject control, string regionName)
        {
            control.SetValue(RegionNameProperty, regionName);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            Entries(Views, regionName).Add(getContentDelegate);
            foreach (var control in Entries(Controls, regionName))
            {
                Show(control, getContentDelegate);
            }
            return this;
        }

        private static void OnRegionNameChanged(DependencyObject control, DependencyPropertyChangedEventArgs e)
        {
            Entries(Controls, (string)e.NewValue).Add(control);
            foreach (var getContentDelegate in Entries(Views, (string)e.NewValue))
            {
                Show(control, getContentDelegate);
            }
        }

        private static void Show(DependencyObject control, Func<object> getContentDelegate)
        {
            var itemsControl = control as ItemsControl;
            if (itemsControl != null)
            {
                itemsControl.Items.Add(getContentDelegate());
            }
            else
            {
                ((ContentControl)control).Content = getContentDelegate();
            }
        }

        private static List<T> Entries<T>(Dictionary<string, List<T>> entries, string regionName)
        {
            List<T> list;
            if (!entries.TryGetValue(regionName, out list))
            {
                entries[regionName] = list = new List<T>();
            }
            return list;
        }
    }
}

namespace Microsoft.Practices.Composite.Presentation.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        /// <summary>Not raised here: the program's UpdateableCommand hands this event to WPF's CommandManager.</summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are dropped here, unlike Prism 2's DelegateCommand, which keeps them as
            // weak references and calls them from RaiseCanExecuteChanged.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod((T)parameter);
        }

        public void Execute(object parameter)
        {
            _executeMethod((T)parameter);
        }
    }
}
