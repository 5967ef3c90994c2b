// Stand-in for Microsoft.Practices.Prism 4 regions (Microsoft.Practices.Prism.Regions), written
// from the project's calls. A region exists as soon as its name is used; the control that carries
// RegionManager.RegionName shows it: a ContentControl shows the one active view as its Content, an
// ItemsControl shows the active views as its items. When a newer control takes the same region
// name, it takes over the region from the older one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Commands")]

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Prism 4's views collections also raise CollectionChanged; these give no change notification,
    /// so only the host update in Region shows changes.
    /// </summary>
    public interface IViewsCollection : IEnumerable<object>
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; }
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        IRegionManager RegionManager { get; set; }
        IRegionManager Add(object view);
        void Remove(object view);
        void Activate(object view);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
        IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
    }

    // A read-only live view of a region's list.
    internal class ViewsCollection : IViewsCollection
    {
        readonly Func<IList<object>> snapshot;

        public ViewsCollection(Func<IList<object>> snapshot)
        {
            this.snapshot = snapshot;
        }

        public bool Contains(object value) => snapshot().Contains(value);
        public IEnumerator<object> GetEnumerator() => snapshot().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Region : IRegion
    {
        readonly object sync = new object();
        readonly List<object> views = new List<object>();
        readonly List<object> activeViews = new List<object>();
        readonly HashSet<object> deactivated = new HashSet<object>();
        readonly Dictionary<Func<object>, object> registeredViews = new Dictionary<Func<object>, object>();
        readonly ViewsCollection viewsCollection;
        readonly ViewsCollection activeViewsCollection;
        // Kept as DependencyObject so the region works without WPF controls (tests under Mono);
        // only the methods that touch the host use control types.
        DependencyObject host;
        bool singleActive = true;
        ObservableCollection<object> hostItems;

        public Region(string name)
        {
            Name = name;
            viewsCollection = new ViewsCollection(() => { lock (sync) return views.ToList(); });
            activeViewsCollection = new ViewsCollection(() => { lock (sync) return views.Where(activeViews.Contains).ToList(); });
        }

        public string Name { get; }
        public IViewsCollection Views => viewsCollection;
        public IViewsCollection ActiveViews => activeViewsCollection;
        public IRegionManager RegionManager { get; set; }

        internal bool HasHost => host != null;

        public IRegionManager Add(object view)
        {
            if (view == null) throw new ArgumentNullException(nameof(view));
            lock (sync)
            {
                if (views.Contains(view))
                    throw new InvalidOperationException("The view is already in region " + Name + ".");
                views.Add(view);
                if (!singleActive || activeViews.Count == 0)
                    activeViews.Add(view);
            }
            Changed();
            return RegionManager;
        }

        public void Remove(object view)
        {
            lock (sync)
            {
                if (!views.Remove(view))
                    throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
                activeViews.Remove(view);
                deactivated.Remove(view);
            }
            Changed();
        }

        public void Activate(object view)
        {
            lock (sync)
            {
                if (!views.Contains(view))
                    throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
                deactivated.Remove(view);
                if (singleActive)
                {
                    deactivated.UnionWith(activeViews.Where(v => v != view));
                    activeViews.RemoveAll(v => v != view);
                }
                if (!activeViews.Contains(view))
                    activeViews.Add(view);
            }
            Changed();
        }

        // Views registered with RegisterViewWithRegion are created when a control hosts the region,
        // and again for each newer host, replacing the view built for the previous one.
        internal void AddRegisteredView(Func<object> getContent)
        {
            object old;
            lock (sync)
                registeredViews.TryGetValue(getContent, out old);
            if (old != null && Views.Contains(old))
                Remove(old);
            var view = getContent();
            lock (sync)
                registeredViews[getContent] = view;
            Add(view);
        }

        // Until an ItemsControl hosts the region, it keeps one active view, as a ContentControl does.
        internal void AttachHost(FrameworkElement newHost, IEnumerable<Func<object>> registrations)
        {
            if (newHost == host)
                return;
            // A Selector, being an ItemsControl, gets every view as an item here, whereas Prism
            // 4's Selector adapter also ties the active view to SelectedItem.
            if (!(newHost is ContentControl) && !(newHost is ItemsControl))
                throw new InvalidOperationException("Region " + Name + " can only be hosted by a ContentControl or an ItemsControl, not by " + newHost.GetType().Name + ".");
            // Prism 4 refuses a ContentControl whose Content is already set or bound, and an
            // ItemsControl that has items or an ItemsSource; this stub replaces them without a
            // check.
            var oldHost = host;
            // Prism 4 throws ArgumentException when a second region with a name already in the
            // manager is registered, rather than handing the region to the newer control.
            if (oldHost != null)
                OnHostThread(oldHost, () =>
                {
                    if (oldHost is ContentControl oldContent) oldContent.Content = null;
                    else ((ItemsControl)oldHost).ItemsSource = null;
                });
            lock (sync)
            {
                host = newHost;
                hostItems = null;
                singleActive = newHost is ContentControl;
                if (!singleActive)
                    activeViews.AddRange(views.Where(v => !activeViews.Contains(v) && !deactivated.Contains(v)));
                else if (activeViews.Count > 1)
                    activeViews.RemoveRange(0, activeViews.Count - 1);
            }
            foreach (var registration in registrations)
                AddRegisteredView(registration);
            Changed();
        }

        void Changed()
        {
            var target = host;
            if (target != null)
                OnHostThread(target, () => UpdateHost(target));
        }

        void UpdateHost(DependencyObject target)
        {
            if (target != host)
                return;
            var shown = ActiveViews.ToList();
            if (target is ContentControl content)
            {
                content.Content = shown.FirstOrDefault();
            }
            else
            {
                var items = (ItemsControl)target;
                if (hostItems == null || items.ItemsSource != hostItems)
                {
                    hostItems = new ObservableCollection<object>();
                    items.ItemsSource = hostItems;
                }
                foreach (var gone in hostItems.Except(shown).ToList())
                    hostItems.Remove(gone);
                for (int i = 0; i < shown.Count; i++)
                {
                    int at = hostItems.IndexOf(shown[i]);
                    if (at < 0) hostItems.Insert(i, shown[i]);
                    else if (at != i) hostItems.Move(at, i);
                }
            }
        }

        static void OnHostThread(DependencyObject target, Action action)
        {
            // From another thread the update is queued, so a busy UI thread cannot deadlock it.
            if (target.Dispatcher.CheckAccess())
                action();
            else
                target.Dispatcher.BeginInvoke(action);
        }
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, (d, e) => TryAttach(d)));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, (d, e) => TryAttach(d)));

        public static void SetRegionName(DependencyObject regionTarget, string regionName) => regionTarget.SetValue(RegionNameProperty, regionName);
        public static string GetRegionName(DependencyObject regionTarget) => (string)regionTarget.GetValue(RegionNameProperty);
        public static void SetRegionManager(DependencyObject target, IRegionManager value) => target.SetValue(RegionManagerProperty, value);
        public static IRegionManager GetRegionManager(DependencyObject target) => (IRegionManager)target.GetValue(RegionManagerProperty);

        // The most recently created manager; it serves region controls that have no RegionManager
        // attached property of their own (the bootstrapper sets it on the shell only).
        static RegionManager lastCreated;

        readonly RegionCollection regions;
        readonly Dictionary<string, List<Func<object>>> registrations = new Dictionary<string, List<Func<object>>>();

        // Builds views registered by type; the bootstrapper points it at the container.
        internal Func<Type, object> ViewResolver = Activator.CreateInstance;

        public RegionManager()
        {
            regions = new RegionCollection(this);
            lastCreated = this;
        }

        public IRegionCollection Regions => regions;

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (viewType == null) throw new ArgumentNullException(nameof(viewType));
            return RegisterViewWithRegion(regionName, () => ViewResolver(viewType));
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (getContentDelegate == null) throw new ArgumentNullException(nameof(getContentDelegate));
            lock (registrations)
            {
                if (!registrations.TryGetValue(regionName, out var list))
                    registrations[regionName] = list = new List<Func<object>>();
                list.Add(getContentDelegate);
            }
            var region = (Region)regions[regionName];
            if (region.HasHost)
                region.AddRegisteredView(getContentDelegate);
            return this;
        }

        static void TryAttach(DependencyObject d)
        {
            var name = GetRegionName(d);
            if (!string.IsNullOrEmpty(name))
                RegionHosts.Attach(d, name);
        }

        internal static RegionManager LastCreated => lastCreated;

        internal void AttachHost(FrameworkElement host, string name)
        {
            List<Func<object>> registered;
            lock (registrations)
                registered = registrations.TryGetValue(name, out var list) ? list.ToList() : new List<Func<object>>();
            ((Region)regions[name]).AttachHost(host, registered);
        }

        class RegionCollection : IRegionCollection
        {
            readonly RegionManager owner;
            readonly Dictionary<string, Region> byName = new Dictionary<string, Region>();

            public RegionCollection(RegionManager owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Prism 4 throws KeyNotFoundException for a name with no region; this stub creates the
            /// region on first use.
            /// </summary>
            public IRegion this[string regionName]
            {
                get
                {
                    if (string.IsNullOrEmpty(regionName)) throw new ArgumentException("A region name is needed.", nameof(regionName));
                    lock (byName)
                    {
                        if (!byName.TryGetValue(regionName, out var region))
                            byName[regionName] = region = new Region(regionName) { RegionManager = owner };
                        return region;
                    }
                }
            }
        }
    }

    // Links a control carrying RegionName to its region. Kept apart from RegionManager so that
    // class loads without WPF's control assemblies (tests under Mono).
    internal static class RegionHosts
    {
        public static void Attach(DependencyObject d, string name)
        {
            if (!(d is FrameworkElement host) || DesignerProperties.GetIsInDesignMode(d))
                return;
            // Prism 4 finds the manager by walking up the control's parents to one that carries
            // RegionManager; this stub reads only the control's own value, else the most recently
            // created manager.
            var manager = (RegionManager.GetRegionManager(d) as RegionManager) ?? RegionManager.LastCreated;
            host.Loaded -= OnHostLoaded;
            if (manager == null)
            {
                // No manager exists yet: try again when the control is loaded or gets one.
                host.Loaded += OnHostLoaded;
                return;
            }
            manager.AttachHost(host, name);
        }

        static void OnHostLoaded(object sender, RoutedEventArgs e)
        {
            var d = (DependencyObject)sender;
            var name = RegionManager.GetRegionName(d);
            if (!string.IsNullOrEmpty(name))
                Attach(d, name);
        }
    }
}
