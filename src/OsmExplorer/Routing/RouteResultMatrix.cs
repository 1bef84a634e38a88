using System;
using System.Drawing;
using OsmExplorer.Rendering;
using OsmExplorer.Spatial;

namespace OsmExplorer.Routing
{
    /// <summary>
    /// The routes between every ordered pair of stops; this[i, i] is null. Drawn as all its routes.
    /// </summary>
    public class RouteResultMatrix : IRenderable
    {
        private readonly RouteResult[,] m_Results;

        internal RouteResultMatrix(RouteResult[,] results)
        {
            m_Results = results;
        }

        public int StopCount
        {
            get { return m_Results.GetLength(0); }
        }

        public RouteResult this[int origin, int destination]
        {
            get { return m_Results[origin, destination]; }
        }

        public void Render(Graphics graphics, Func<LatLon, PointF> toScreen)
        {
            foreach (RouteResult result in m_Results)
                result?.Render(graphics, toScreen);
        }
    }
}
