// Stands in for FFImageLoading's cached image: a Xamarin.Forms Image with the placeholders and
// the downsampling switch the app sets.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder { get; set; }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder { get; set; }

        public bool DownsampleToViewSize { get; set; }
    }
}
