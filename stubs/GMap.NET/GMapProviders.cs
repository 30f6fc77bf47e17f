// Stand-in for GMap.NET (GMap.NET.Core): a minimal replacement, not the real library.

namespace GMap.NET.MapProviders
{
    /// <summary>
    /// The map providers; only the empty one, which has no tiles.
    /// </summary>
    public static class GMapProviders
    {
        public static readonly EmptyProvider EmptyProvider = new EmptyProvider();
    }

    /// <summary>
    /// A provider with no tiles, used for its projection.
    /// </summary>
    public class EmptyProvider
    {
        public MercatorProjection Projection { get; } = new MercatorProjection();
    }
}
