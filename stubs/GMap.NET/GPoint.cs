// Stand-in for GMap.NET (GMap.NET.Core): a minimal replacement, not the real library.

namespace GMap.NET
{
    /// <summary>
    /// A point in global map pixels.
    /// </summary>
    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; }

        public long Y { get; }
    }
}
