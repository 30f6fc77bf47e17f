// Stand-in for GMap.NET (GMap.NET.Core): a minimal replacement, not the real library.

namespace GMap.NET
{
    /// <summary>
    /// A geographic point in degrees.
    /// </summary>
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        /// <summary>Latitude in degrees, positive north.</summary>
        public double Lat { get; }

        /// <summary>Longitude in degrees, positive east.</summary>
        public double Lng { get; }
    }
}
