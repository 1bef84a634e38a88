namespace OsmExplorer.Units
{
    public enum SpeedUnits
    {
        MilesPerHour,
        MetersPerSecond
    }

    /// <summary>
    /// A speed, kept in meters per second and read in any of the SpeedUnits.
    /// </summary>
    public struct Speed
    {
        private const double MetersPerSecondPerMph = 0.44704;
        private readonly double m_MetersPerSecond;

        public Speed(double value, SpeedUnits units)
        {
            m_MetersPerSecond = units == SpeedUnits.MilesPerHour ? value * MetersPerSecondPerMph : value;
        }

        public double SpeedValue(SpeedUnits units)
        {
            return units == SpeedUnits.MilesPerHour ? m_MetersPerSecond / MetersPerSecondPerMph : m_MetersPerSecond;
        }
    }
}
