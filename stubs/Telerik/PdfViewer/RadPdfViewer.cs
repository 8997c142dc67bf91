// Stands in for Telerik UI for Xamarin's PDF viewer: a label that tells which document it holds
// and, for a file, its size.
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    public class TelerikThemeStyles : ResourceDictionary
    {
    }

    public class RadPdfViewer : ContentView
    {
        /// <summary>
        /// Shows a text line instead of rendering pages as Telerik's viewer does: the source, plus
        /// the byte count when it is an existing file path.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(object), typeof(RadPdfViewer), null, propertyChanged: (b, o, n) => ((RadPdfViewer)b).label.Text = "PDF: " + n + (System.IO.File.Exists(n as string) ? $" ({new System.IO.FileInfo((string)n).Length} bytes)" : ""));

        public static readonly BindableProperty MaxZoomLevelProperty = BindableProperty.Create(nameof(MaxZoomLevel), typeof(double), typeof(RadPdfViewer), 1d);

        private readonly Label label = new Label();

        public RadPdfViewer()
        {
            this.Content = this.label;
        }

        public object Source
        {
            get => this.GetValue(SourceProperty);
            set => this.SetValue(SourceProperty, value);
        }

        public double MaxZoomLevel
        {
            get => (double)this.GetValue(MaxZoomLevelProperty);
            set => this.SetValue(MaxZoomLevelProperty, value);
        }
    }
}
