// Stands in for Plugin.Connectivity: the answer of a connected phone.
namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; } = true;
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
