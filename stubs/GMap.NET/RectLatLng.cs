// Stand-in for GMap.NET (GMap.NET.Core): a minimal replacement, not the real library.

namespace GMap.NET
{
    /// <summary>
    /// A latitude/longitude rectangle given by its top-left corner and its size in degrees.
    /// </summary>
    public struct RectLatLng
    {
        private readonly double lat;
        private readonly double lng;
        private readonly double widthLng;
        private readonly double heightLat;

        /// <param name="lat">Latitude of the top (northern) edge.</param>
        /// <param name="lng">Longitude of the left (western) edge.</param>
        /// <param name="widthLng">Width in degrees of longitude.</param>
        /// <param name="heightLat">Height in degrees of latitude.</param>
        public RectLatLng(double lat, double lng, double widthLng, double heightLat)
        {
            this.lat = lat;
            this.lng = lng;
            this.widthLng = widthLng;
            this.heightLat = heightLat;
        }

        /// <summary>
        /// True if the point lies inside the rectangle or on its edge.
        /// </summary>
        public bool Contains(PointLatLng p)
        {
            return p.Lng >= lng && p.Lng <= lng + widthLng
                && p.Lat <= lat && p.Lat >= lat - heightLat;
        }
    }
}
