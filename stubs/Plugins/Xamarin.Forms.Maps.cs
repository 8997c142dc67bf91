// Stands in for Xamarin.Forms.Maps: positions and pins as plain values, the map a view that shows
// nothing.
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult,
    }

    public class Pin : Element
    {
        public Position Position { get; set; }

        public PinType Type { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }
}

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// A map that shows no map: it holds whether it shows the user and the pins it would show.
    /// </summary>
    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(Map));

        public bool IsShowingUser
        {
            get => (bool)this.GetValue(IsShowingUserProperty);
            set => this.SetValue(IsShowingUserProperty, value);
        }

        public System.Collections.IEnumerable ItemsSource
        {
            get => (System.Collections.IEnumerable)this.GetValue(ItemsSourceProperty);
            set => this.SetValue(ItemsSourceProperty, value);
        }
    }
}
