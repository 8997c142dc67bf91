// Stands in for Plugin.Connectivity: the answer of a connected phone, or of one without network
// (flight mode) when BELLEVEX_OFFLINE is set.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("BELLEVEX_OFFLINE"));
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
