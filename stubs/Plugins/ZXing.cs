// Stands in for ZXing.Net.Mobile: a scan's result. The camera scanner scans nothing here.
namespace ZXing
{
    public class Result
    {
        public string Text { get; set; }
    }
}
