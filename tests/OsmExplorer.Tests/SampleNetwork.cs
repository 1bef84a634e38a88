using System;
using System.Configuration;
using OsmExplorer.Spatial;
using Xunit;

// Tests that take the database down must not overlap the others.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OsmExplorer.Tests
{
    /// <summary>
    /// Places on the sample network of network.sql, and a way to make the database unreachable.
    /// </summary>
    internal static class SampleNetwork
    {
        /// <summary>
        /// The point at row r (south to north), a fractional column c (west to east) of the grid,
        /// lifted north off the road by offset degrees.
        /// </summary>
        public static LatLon At(int r, double c, double offset = 0.0002)
        {
            return new LatLon(40.0 + r * 0.005 + offset, -75.0 + c * 0.005);
        }

        /// <summary>
        /// Runs action with the connection string pointing at a port where no database listens.
        /// </summary>
        public static void WithDatabaseDown(Action action)
        {
            // Mono, which runs the tests, lets the loaded setting be changed in place.
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["OsmExplorer"];
            string original = setting.ConnectionString;
            setting.ConnectionString = original.Replace("Port=5432", "Port=1");
            try
            {
                action();
            }
            finally
            {
                setting.ConnectionString = original;
            }
        }
    }
}
