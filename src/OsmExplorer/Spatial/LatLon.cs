/*
 * Keeps a WGS84 point as two degree values and computes the great-circle distance and initial
 * bearing to another point on a sphere of mean Earth radius. Its text form uses invariant culture.
 */
using System;
using System.Globalization;
using OsmExplorer.Units;

namespace OsmExplorer.Spatial
{
    /// <summary>
    /// A WGS84 coordinate in degrees.
    /// </summary>
    public struct LatLon
    {
        /// <summary>
        /// Mean Earth radius in meters; every distance scales linearly with it.
        /// </summary>
        private const double EarthRadiusMeters = 6371008.8;

        public LatLon(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        /// <summary>
        /// Great-circle (haversine) distance.
        /// </summary>
        public Distance DistanceTo(LatLon other)
        {
            double dLat = ToRadians(other.Latitude - Latitude);
            double dLon = ToRadians(other.Longitude - Longitude);
            double h = Math.Pow(Math.Sin(dLat / 2), 2)
                + Math.Cos(ToRadians(Latitude)) * Math.Cos(ToRadians(other.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            // Min(1, ...) stops rounding from pushing the square root just above 1 for
            // near-antipodal points, where Asin would return NaN.
            return new Distance(2 * EarthRadiusMeters * Math.Asin(Math.Min(1, Math.Sqrt(h))));
        }

        /// <summary>
        /// Initial compass bearing towards other, in degrees from north, clockwise.
        /// </summary>
        public double BearingTo(LatLon other)
        {
            double lat1 = ToRadians(Latitude), lat2 = ToRadians(other.Latitude);
            double dLon = ToRadians(other.Longitude - Longitude);
            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            // Atan2 returns -180 to 180 degrees; adding 360 and taking the remainder maps that to
            // 0 up to but not including 360, so -90 (due west) becomes 270.
            return (Math.Atan2(y, x) * 180 / Math.PI + 360) % 360;
        }

        public override string ToString()
        {
            // Six decimals in invariant culture give a dot separator on any machine; QueryLink
            // puts this text into its error message.
            return Latitude.ToString("F6", CultureInfo.InvariantCulture) + ", " + Longitude.ToString("F6", CultureInfo.InvariantCulture);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
