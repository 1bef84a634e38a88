/*
 * Wraps a length in meters, reads it back in miles and adds two lengths.
 */
namespace OsmExplorer.Units
{
    /// <summary>
    /// A length, kept in meters.
    /// </summary>
    public struct Distance
    {
        /// <summary>
        /// International mile, so 1609.344 meters reads as exactly 1 mile.
        /// </summary>
        private const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Miles
        {
            get { return Meters / MetersPerMile; }
        }

        public static Distance operator +(Distance a, Distance b)
        {
            return new Distance(a.Meters + b.Meters);
        }
    }
}
