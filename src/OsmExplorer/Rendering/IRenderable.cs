using System;
using System.Drawing;
using OsmExplorer.Spatial;

namespace OsmExplorer.Rendering
{
    /// <summary>
    /// Anything the map explorer draws. toScreen turns a coordinate into a point of the map
    /// control at its current centre and zoom.
    /// </summary>
    public interface IRenderable
    {
        void Render(Graphics graphics, Func<LatLon, PointF> toScreen);
    }
}
