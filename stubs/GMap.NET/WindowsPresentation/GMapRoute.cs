// Stand-in for GMap.NET (GMap.NET.WindowsPresentation): a minimal replacement, not the real library.

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// A route on the map; only the type is provided.
    /// </summary>
    public class GMapRoute
    {
    }
}
