/*
 * Builds a page's top bar in code: a five-column grid holding a left button, the title, a busy
 * indicator, a middle button and a right button. Each child binds to one of the bar's own bindable
 * properties with the bar itself as source, so pages set or bind those properties and the children
 * follow. The bar's properties are the only way in: the children are not exposed. The Button
 * helper does the shared wiring for the three buttons, and only the right one gets an extra
 * binding for its enabled state.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.Controls
{
    /// <summary>
    /// The bar at the top of each page: a title between a left, a middle and a right icon button,
    /// and a busy indicator while the page works.
    /// </summary>
    public class AppBar : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(AppBar));
        /// <summary>
        /// Defaults to false, so the indicator stays hidden until a page turns it on.
        /// </summary>
        public static readonly BindableProperty IsProcessingProperty = BindableProperty.Create(nameof(IsProcessing), typeof(bool), typeof(AppBar), false);
        public static readonly BindableProperty LeftButtonTextProperty = BindableProperty.Create(nameof(LeftButtonText), typeof(string), typeof(AppBar));
        public static readonly BindableProperty LeftButtonCommandProperty = BindableProperty.Create(nameof(LeftButtonCommand), typeof(ICommand), typeof(AppBar));
        /// <summary>
        /// The visibility properties default to true, so a button shows unless a page hides it; a
        /// button without text or command still takes its slot.
        /// </summary>
        public static readonly BindableProperty IsLeftButtonVisibleProperty = BindableProperty.Create(nameof(IsLeftButtonVisible), typeof(bool), typeof(AppBar), true);
        public static readonly BindableProperty MiddleButtonTextProperty = BindableProperty.Create(nameof(MiddleButtonText), typeof(string), typeof(AppBar));
        public static readonly BindableProperty MiddleButtonCommandProperty = BindableProperty.Create(nameof(MiddleButtonCommand), typeof(ICommand), typeof(AppBar));
        public static readonly BindableProperty IsMiddleButtonVisibleProperty = BindableProperty.Create(nameof(IsMiddleButtonVisible), typeof(bool), typeof(AppBar), true);
        public static readonly BindableProperty RightButtonTextProperty = BindableProperty.Create(nameof(RightButtonText), typeof(string), typeof(AppBar));
        public static readonly BindableProperty RightButtonCommandProperty = BindableProperty.Create(nameof(RightButtonCommand), typeof(ICommand), typeof(AppBar));
        public static readonly BindableProperty IsRightButtonVisibleProperty = BindableProperty.Create(nameof(IsRightButtonVisible), typeof(bool), typeof(AppBar), true);
        /// <summary>
        /// The right button is the only one with its own enabled switch; the left and middle ones
        /// are enabled as their commands allow.
        /// </summary>
        public static readonly BindableProperty IsRightButtonEnabledProperty = BindableProperty.Create(nameof(IsRightButtonEnabled), typeof(bool), typeof(AppBar), true);

        public AppBar()
        {
            // Only the title column is Star, so it takes whatever width the four Auto columns
            // leave. For example, on a 360-wide bar with buttons of 48 and an indicator of 30, the
            // title gets 360 − 3·48 − 30 = 186.
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } } };
            // Passing null for enabled leaves the left button's IsEnabled unbound.
            grid.Children.Add(Button(LeftButtonTextProperty, LeftButtonCommandProperty, IsLeftButtonVisibleProperty, null), 0, 0);
            var title = new Label { VerticalOptions = LayoutOptions.Center };
            // The source is the bar itself, so the label follows the bar's Title and does not
            // depend on the BindingContext the bar inherits from its page.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            grid.Children.Add(title, 1, 0);
            var busy = new ActivityIndicator();
            // Running and visibility follow the same flag, so the indicator is both stopped and
            // hidden while the page is idle.
            busy.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsProcessing), source: this));
            busy.SetBinding(IsVisibleProperty, new Binding(nameof(IsProcessing), source: this));
            grid.Children.Add(busy, 2, 0);
            // The busy indicator sits in column 2, between the title and the middle button, so the
            // buttons move right when it appears.
            grid.Children.Add(Button(MiddleButtonTextProperty, MiddleButtonCommandProperty, IsMiddleButtonVisibleProperty, null), 3, 0);
            grid.Children.Add(Button(RightButtonTextProperty, RightButtonCommandProperty, IsRightButtonVisibleProperty, IsRightButtonEnabledProperty), 4, 0);
            Content = grid;
        }

        /// <summary>
        /// These wrappers only read and write the bindable properties above; bindings set on the
        /// bar in markup go through the BindableProperty fields, not these accessors.
        /// </summary>
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool IsProcessing { get => (bool)GetValue(IsProcessingProperty); set => SetValue(IsProcessingProperty, value); }
        public string LeftButtonText { get => (string)GetValue(LeftButtonTextProperty); set => SetValue(LeftButtonTextProperty, value); }
        public ICommand LeftButtonCommand { get => (ICommand)GetValue(LeftButtonCommandProperty); set => SetValue(LeftButtonCommandProperty, value); }
        public bool IsLeftButtonVisible { get => (bool)GetValue(IsLeftButtonVisibleProperty); set => SetValue(IsLeftButtonVisibleProperty, value); }
        public string MiddleButtonText { get => (string)GetValue(MiddleButtonTextProperty); set => SetValue(MiddleButtonTextProperty, value); }
        public ICommand MiddleButtonCommand { get => (ICommand)GetValue(MiddleButtonCommandProperty); set => SetValue(MiddleButtonCommandProperty, value); }
        public bool IsMiddleButtonVisible { get => (bool)GetValue(IsMiddleButtonVisibleProperty); set => SetValue(IsMiddleButtonVisibleProperty, value); }
        public string RightButtonText { get => (string)GetValue(RightButtonTextProperty); set => SetValue(RightButtonTextProperty, value); }
        public ICommand RightButtonCommand { get => (ICommand)GetValue(RightButtonCommandProperty); set => SetValue(RightButtonCommandProperty, value); }
        public bool IsRightButtonVisible { get => (bool)GetValue(IsRightButtonVisibleProperty); set => SetValue(IsRightButtonVisibleProperty, value); }
        public bool IsRightButtonEnabled { get => (bool)GetValue(IsRightButtonEnabledProperty); set => SetValue(IsRightButtonEnabledProperty, value); }

        /// <summary>
        /// The property arguments are used only for their PropertyName, so each binding reads the
        /// matching property of this bar by name.
        /// </summary>
        private Button Button(BindableProperty text, BindableProperty command, BindableProperty visible, BindableProperty enabled)
        {
            var button = new Button();
            // Written out in full because inside this class the bare name Button in an expression
            // means this method, not the control type.
            button.SetBinding(Xamarin.Forms.Button.TextProperty, new Binding(text.PropertyName, source: this));
            button.SetBinding(Xamarin.Forms.Button.CommandProperty, new Binding(command.PropertyName, source: this));
            button.SetBinding(IsVisibleProperty, new Binding(visible.PropertyName, source: this));
            // A null enabled skips the binding, which leaves IsEnabled to the bound command's
            // CanExecute.
            if (enabled != null)
            {
                button.SetBinding(IsEnabledProperty, new Binding(enabled.PropertyName, source: this));
            }
            return button;
        }
    }
}
