// Stands in for Telerik UI for Xamarin's list view: a Xamarin.Forms ListView that shows its items
// filtered and sorted by its descriptors, with Telerik's item cell, layout and style types and its
// pull-to-refresh event.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls
{
    public class TelerikThemeStyles : ResourceDictionary
    {
    }

    /// <summary>
    /// Derives from Xamarin.Forms.ListView here, unlike Telerik's RadListView, so ListView members
    /// such as Refreshing and IsRefreshing are reachable on it.
    /// </summary>
    public class RadListView : Xamarin.Forms.ListView
    {
        public static new readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b).Watch(o as INotifyCollectionChanged, n as INotifyCollectionChanged));

        public static readonly BindableProperty IsPullToRefreshActiveProperty = BindableProperty.Create(nameof(IsPullToRefreshActive), typeof(bool), typeof(RadListView), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadListView)b).IsRefreshing = (bool)n);

        public static readonly BindableProperty FilterDescriptorsProperty = BindableProperty.Create(nameof(FilterDescriptors), typeof(ObservableCollection<FilterDescriptorBase>), typeof(RadListView), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty SortDescriptorsProperty = BindableProperty.Create(nameof(SortDescriptors), typeof(ObservableCollection<SortDescriptorBase>), typeof(RadListView), null, BindingMode.OneWayToSource);

        public RadListView() : base(ListViewCachingStrategy.RetainElement)
        {
            this.FilterDescriptors = new ObservableCollection<FilterDescriptorBase>();
            this.SortDescriptors = new ObservableCollection<SortDescriptorBase>();
            this.FilterDescriptors.CollectionChanged += (s, e) => this.Refresh();
            this.SortDescriptors.CollectionChanged += (s, e) => this.Refresh();
            this.Refreshing += (s, e) => this.RefreshRequested?.Invoke(this, new PullToRefreshRequestedEventArgs());
        }

        public event EventHandler<PullToRefreshRequestedEventArgs> RefreshRequested;

        public new IEnumerable ItemsSource
        {
            get => (IEnumerable)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }

        public bool IsPullToRefreshActive
        {
            get => (bool)this.GetValue(IsPullToRefreshActiveProperty);
            set => this.SetValue(IsPullToRefreshActiveProperty, value);
        }

        public ObservableCollection<FilterDescriptorBase> FilterDescriptors
        {
            get => (ObservableCollection<FilterDescriptorBase>)this.GetValue(FilterDescriptorsProperty);
            set => this.SetValue(FilterDescriptorsProperty, value);
        }

        public ObservableCollection<SortDescriptorBase> SortDescriptors
        {
            get => (ObservableCollection<SortDescriptorBase>)this.GetValue(SortDescriptorsProperty);
            set => this.SetValue(SortDescriptorsProperty, value);
        }

        /// <summary>
        /// shouldAnimate is ignored here; in Telerik's RadListView it chooses whether the refresh
        /// indicator is hidden with an animation.
        /// </summary>
        public void EndRefresh(bool shouldAnimate)
        {
            this.IsPullToRefreshActive = false;
            this.EndRefresh();
        }

        /// <summary>
        /// ItemStyle and LayoutDefinition only hold their values and change nothing on screen,
        /// whereas Telerik's list view draws item borders and lays items out by them.
        /// </summary>
        public ListViewItemStyle ItemStyle { get; set; }

        public ListViewLayoutBase LayoutDefinition { get; set; }

        private void Watch(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null) oldItems.CollectionChanged -= this.OnItemsChanged;
            if (newItems != null) newItems.CollectionChanged += this.OnItemsChanged;
            this.Refresh();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => this.Refresh();

        /// <summary>
        /// Shows the items that every filter lets through, in the order of the sort descriptors.
        /// </summary>
        private void Refresh()
        {
            var items = this.ItemsSource?.Cast<object>().Where(x => this.FilterDescriptors.All(f => f.PassesFilter(x))).ToList();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in this.SortDescriptors.OfType<PropertySortDescriptor>())
            {
                Func<object, object> key = x => x?.GetType().GetProperty(sort.PropertyName)?.GetValue(x);
                sorted = sort.SortOrder == SortOrder.Ascending
                    ? (sorted == null ? items.OrderBy(key) : sorted.ThenBy(key))
                    : (sorted == null ? items.OrderByDescending(key) : sorted.ThenByDescending(key));
            }
            base.ItemsSource = sorted?.ToList() ?? items;
        }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class PullToRefreshRequestedEventArgs : EventArgs
    {
    }

    public class ListViewTemplateCell : ViewCell
    {
    }

    public enum Location
    {
        None,
        Top,
        Bottom,
        All,
    }

    public class ListViewItemStyle : BindableObject
    {
        public Location BorderLocation { get; set; }
    }

    public abstract class ListViewLayoutBase : BindableObject
    {
    }

    public class ListViewLinearLayout : ListViewLayoutBase
    {
        public double ItemLength { get; set; }
    }

    public abstract class FilterDescriptorBase
    {
        public abstract bool PassesFilter(object item);
    }

    public class DelegateFilterDescriptor : FilterDescriptorBase
    {
        public Func<object, bool> Filter { get; set; }

        public override bool PassesFilter(object item) => this.Filter?.Invoke(item) ?? true;
    }

    public abstract class SortDescriptorBase
    {
    }

    public class PropertySortDescriptor : SortDescriptorBase
    {
        public string PropertyName { get; set; }

        public SortOrder SortOrder { get; set; }
    }
}

namespace Telerik.XamarinForms.DataControls.ListView.GroupDescriptors
{
}
