/*
 * Holds a latitude/longitude rectangle that spatial queries take as their search area, and draws
 * its outline through a caller-supplied projection from coordinates to screen points.
 */
using System;
using System.Drawing;
using OsmExplorer.Rendering;

namespace OsmExplorer.Spatial
{
    /// <summary>
    /// A latitude/longitude rectangle, drawn as its outline.
    /// </summary>
    public class BoundingBox : IRenderable
    {
        /// <summary>
        /// The box that reaches halfSize degrees from center on every side.
        /// </summary>
        public BoundingBox(LatLon center, double halfSize)
            : this(center.Latitude - halfSize, center.Longitude - halfSize, center.Latitude + halfSize, center.Longitude + halfSize)
        {
        }

        public BoundingBox(double south, double west, double north, double east)
        {
            South = south;
            West = west;
            North = north;
            East = east;
        }

        public double South { get; }

        public double West { get; }

        public double North { get; }

        public double East { get; }

        public LatLon Center
        {
            // Center is the plain average of the edges, so a box built from a center and half-size
            // gives that center back: center (40, -75) with half-size 0.001 returns (40, -75).
            get { return new LatLon((South + North) / 2, (West + East) / 2); }
        }

        public void Render(Graphics graphics, Func<LatLon, PointF> toScreen)
        {
            PointF sw = toScreen(new LatLon(South, West));
            PointF ne = toScreen(new LatLon(North, East));
            // Min and Abs keep the rectangle valid whichever way toScreen orients the axes; where
            // screen Y grows downward, ne.Y is smaller than sw.Y and the height would otherwise
            // come out negative.
            graphics.DrawRectangle(Pens.DarkBlue, Math.Min(sw.X, ne.X), Math.Min(sw.Y, ne.Y), Math.Abs(ne.X - sw.X), Math.Abs(ne.Y - sw.Y));
        }
    }
}
