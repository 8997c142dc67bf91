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
