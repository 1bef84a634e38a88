using System;
using System.Drawing;
using OsmExplorer.Rendering;
using OsmExplorer.Spatial;

namespace OsmExplorer.Routing
{
    /// <summary>
    /// A place the route passes, drawn as a ring with RenderPen. Once the engine has placed it on
    /// the nearest road, Link and Fraction tell where on that link it stands.
    /// </summary>
    public class RouteStop : IRenderable
    {
        internal const float Radius = 6;

        public RouteStop(LatLon location)
        {
            Location = location;
            RenderPen = new Pen(Color.Blue, 2);
        }

        public LatLon Location { get; }

        public Pen RenderPen { get; set; }

        internal RoadLink Link { get; set; }

        internal double Fraction { get; set; }

        public void Render(Graphics graphics, Func<LatLon, PointF> toScreen)
        {
            Render(graphics, toScreen, RenderPen, Radius);
        }

        internal void Render(Graphics graphics, Func<LatLon, PointF> toScreen, Pen pen, float radius)
        {
            PointF p = toScreen(Location);
            graphics.DrawEllipse(pen, p.X - radius, p.Y - radius, 2 * radius, 2 * radius);
        }
    }
}
