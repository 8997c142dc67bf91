// Stands in for Telerik UI for Xamarin's primitives: a border, a popup attached to a view and a
// side drawer, as plain Xamarin.Forms views holding the same properties.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public class TelerikThemeStyles : ResourceDictionary
    {
    }

    /// <summary>
    /// Holds border colour, thickness and corner radius but draws no border around its content,
    /// unlike Telerik's RadBorder.
    /// </summary>
    public class RadBorder : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(RadBorder), Color.Default);

        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(Thickness), typeof(RadBorder), default(Thickness));

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(RadBorder), default(Thickness));

        public Color BorderColor
        {
            get => (Color)this.GetValue(BorderColorProperty);
            set => this.SetValue(BorderColorProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)this.GetValue(BorderThicknessProperty);
            set => this.SetValue(BorderThicknessProperty, value);
        }

        public Thickness CornerRadius
        {
            get => (Thickness)this.GetValue(CornerRadiusProperty);
            set => this.SetValue(CornerRadiusProperty, value);
        }
    }

    public enum PlacementMode
    {
        Center,
        Top,
        Bottom,
        Left,
        Right,
    }

    /// <summary>
    /// A popup is attached to a view through RadPopup.Popup and shows its content while IsOpen.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class RadPopup : BindableObject
    {
        public static readonly BindableProperty PopupProperty = BindableProperty.CreateAttached("Popup", typeof(RadPopup), typeof(RadPopup), null, propertyChanged: (b, o, n) => ((RadPopup)n)?.Attach((VisualElement)b));

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadPopup), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsModalProperty = BindableProperty.Create(nameof(IsModal), typeof(bool), typeof(RadPopup), false);

        public static readonly BindableProperty PlacementProperty = BindableProperty.Create(nameof(Placement), typeof(PlacementMode), typeof(RadPopup), PlacementMode.Center);

        public static readonly BindableProperty HorizontalOffsetProperty = BindableProperty.Create(nameof(HorizontalOffset), typeof(double), typeof(RadPopup), 0d);

        public static readonly BindableProperty OutsideBackgroundColorProperty = BindableProperty.Create(nameof(OutsideBackgroundColor), typeof(Color), typeof(RadPopup), Color.Default);

        public static RadPopup GetPopup(BindableObject view) => (RadPopup)view.GetValue(PopupProperty);

        public static void SetPopup(BindableObject view, RadPopup popup) => view.SetValue(PopupProperty, popup);

        public VisualElement Owner { get; private set; }

        public View Content { get; set; }

        /// <summary>
        /// IsOpen only stores its value; Content is never placed on screen, so nothing appears when
        /// it is true, unlike Telerik's popup.
        /// </summary>
        public bool IsOpen
        {
            get => (bool)this.GetValue(IsOpenProperty);
            set => this.SetValue(IsOpenProperty, value);
        }

        public bool IsModal
        {
            get => (bool)this.GetValue(IsModalProperty);
            set => this.SetValue(IsModalProperty, value);
        }

        public PlacementMode Placement
        {
            get => (PlacementMode)this.GetValue(PlacementProperty);
            set => this.SetValue(PlacementProperty, value);
        }

        public double HorizontalOffset
        {
            get => (double)this.GetValue(HorizontalOffsetProperty);
            set => this.SetValue(HorizontalOffsetProperty, value);
        }

        public Color OutsideBackgroundColor
        {
            get => (Color)this.GetValue(OutsideBackgroundColorProperty);
            set => this.SetValue(OutsideBackgroundColorProperty, value);
        }

        private void Attach(VisualElement owner)
        {
            this.Owner = owner;
            this.BindingContext = owner.BindingContext;
            owner.BindingContextChanged += (s, e) => this.BindingContext = owner.BindingContext;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (this.Content != null)
            {
                this.Content.BindingContext = this.BindingContext;
            }
        }
    }

    /// <summary>
    /// The main content, with the drawer content shown above it while IsOpen.
    /// </summary>
    public class RadSideDrawer : ContentView
    {
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(nameof(MainContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());

        public static readonly BindableProperty DrawerContentProperty = BindableProperty.Create(nameof(DrawerContent), typeof(View), typeof(RadSideDrawer), null, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());

        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(RadSideDrawer), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadSideDrawer)b).Arrange());

        private readonly StackLayout layout = new StackLayout();

        public RadSideDrawer()
        {
            this.Content = this.layout;
        }

        public View MainContent
        {
            get => (View)this.GetValue(MainContentProperty);
            set => this.SetValue(MainContentProperty, value);
        }

        public View DrawerContent
        {
            get => (View)this.GetValue(DrawerContentProperty);
            set => this.SetValue(DrawerContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)this.GetValue(IsOpenProperty);
            set => this.SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// When open, stacks the drawer content above the main content instead of sliding it in
        /// from a side as Telerik's drawer does.
        /// </summary>
        private void Arrange()
        {
            this.layout.Children.Clear();
            if (this.IsOpen && this.DrawerContent != null)
            {
                this.layout.Children.Add(this.DrawerContent);
            }
            if (this.MainContent != null)
            {
                this.layout.Children.Add(this.MainContent);
            }
        }
    }

    /// <summary>
    /// Tabs shown one below the other, each its header above its content.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RadTabView : ContentView
    {
        private readonly StackLayout layout = new StackLayout();

        /// <summary>
        /// Shows every tab at once, each header as a plain label above its content, where Telerik's
        /// tab view shows a header strip and only the selected tab's content.
        /// </summary>
        public RadTabView()
        {
            this.Items.CollectionChanged += (s, e) =>
            {
                this.layout.Children.Clear();
                foreach (var item in this.Items)
                {
                    this.layout.Children.Add(new Label { Text = item.HeaderText });
                    if (item.Content != null)
                    {
                        this.layout.Children.Add(item.Content);
                    }
                }
            };
            this.Content = this.layout;
        }

        public System.Collections.ObjectModel.ObservableCollection<TabViewItem> Items { get; } = new System.Collections.ObjectModel.ObservableCollection<TabViewItem>();
    }

    [ContentProperty(nameof(Content))]
    public class TabViewItem : Element
    {
        public string HeaderText { get; set; }

        public View Content { get; set; }
    }
}
