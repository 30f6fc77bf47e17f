// Stand-in for GMap.NET (GMap.NET.Core): a minimal replacement, not the real library.

using System;

namespace GMap.NET
{
    /// <summary>
    /// Spherical Mercator projection with 256-pixel tiles on the WGS84 sphere.
    /// </summary>
    public class MercatorProjection
    {
        private const double Radius = 6378137.0;
        private const double MaxLatitude = 85.05112878;
        private const int TileSize = 256;

        /// <summary>
        /// Great-circle distance in kilometres (haversine).
        /// </summary>
        public double GetDistance(PointLatLng p1, PointLatLng p2)
        {
            double lat1 = ToRadians(p1.Lat);
            double lat2 = ToRadians(p2.Lat);
            double sinLat = Math.Sin((lat2 - lat1) / 2);
            double sinLng = Math.Sin(ToRadians(p2.Lng - p1.Lng) / 2);
            double a = sinLat * sinLat + Math.Cos(lat1) * Math.Cos(lat2) * sinLng * sinLng;
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return Radius * c / 1000.0;
        }

        /// <summary>
        /// Initial great-circle bearing from p1 to p2 in degrees, 0..360 clockwise from north.
        /// </summary>
        public double GetBearing(PointLatLng p1, PointLatLng p2)
        {
            double lat1 = ToRadians(p1.Lat);
            double lat2 = ToRadians(p2.Lat);
            double dLng = ToRadians(p2.Lng - p1.Lng);
            double y = Math.Sin(dLng) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLng);
            double bearing = Math.Atan2(y, x) * 180.0 / Math.PI;
            return (bearing + 360.0) % 360.0;
        }

        /// <summary>
        /// Metres on the ground covered by one pixel at the given zoom and latitude.
        /// </summary>
        public double GetGroundResolution(int zoom, double latitude)
        {
            double lat = ToRadians(Clip(latitude, -MaxLatitude, MaxLatitude));
            return Math.Cos(lat) * 2 * Math.PI * Radius / MapSize(zoom);
        }

        /// <summary>
        /// Global pixel coordinates of a point at the given zoom; (0, 0) is the north-west corner.
        /// </summary>
        public GPoint FromLatLngToPixel(PointLatLng p, int zoom)
        {
            long size = MapSize(zoom);
            double lat = ToRadians(Clip(p.Lat, -MaxLatitude, MaxLatitude));
            double lng = Clip(p.Lng, -180.0, 180.0);
            double x = (lng + 180.0) / 360.0;
            double y = 0.5 - Math.Log(Math.Tan(Math.PI / 4 + lat / 2)) / (2 * Math.PI);
            long px = (long)Clip(Math.Round(x * size), 0, size - 1);
            long py = (long)Clip(Math.Round(y * size), 0, size - 1);
            return new GPoint(px, py);
        }

        /// <summary>
        /// The point at the given global pixel coordinates and zoom.
        /// </summary>
        public PointLatLng FromPixelToLatLng(long x, long y, int zoom)
        {
            long size = MapSize(zoom);
            double mx = Clip(x, 0, size - 1) / (double)size - 0.5;
            double my = 0.5 - Clip(y, 0, size - 1) / (double)size;
            double lat = 90.0 - 360.0 * Math.Atan(Math.Exp(-my * 2 * Math.PI)) / Math.PI;
            return new PointLatLng(lat, 360.0 * mx);
        }

        private static long MapSize(int zoom)
        {
            return (long)TileSize << zoom;
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        private static double Clip(double value, double min, double max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}
