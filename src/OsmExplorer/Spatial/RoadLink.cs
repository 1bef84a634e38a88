using System;
using System.Drawing;
using OsmExplorer.Rendering;
using OsmExplorer.Units;

namespace OsmExplorer.Spatial
{
    /// <summary>
    /// Which way a link may be travelled: Forward runs from FirstPoint to LastPoint.
    /// </summary>
    public enum TravelDirection
    {
        Both,
        Forward,
        Backward
    }

    public enum RoadCategory
    {
        Motorway,
        Trunk,
        Primary,
        Secondary,
        Tertiary,
        Residential,
        Service
    }

    /// <summary>
    /// What a link allows and costs. The access flags are true where that traffic is permitted.
    /// </summary>
    public class LinkFlags
    {
        public Speed TravelSpeed { get; internal set; }
        public Distance TravelDistance { get; internal set; }
        public bool Tollway { get; internal set; }
        public bool Tunnel { get; internal set; }
        public bool Bridge { get; internal set; }
        public bool PrivateAccess { get; internal set; }
        public bool PermissiveAccess { get; internal set; }
        public bool MotorVehicleAccess { get; internal set; }
        public bool BicycleAccess { get; internal set; }
        public bool MopedAccess { get; internal set; }
        public bool HazmatAccess { get; internal set; }
        public bool TruckAccess { get; internal set; }
        public bool DeliveryAccess { get; internal set; }
        public bool StopSign { get; internal set; }
        public bool TrafficSignal { get; internal set; }
    }

    /// <summary>
    /// One straight stretch of a road between two nodes of the road network, drawn as its line.
    /// </summary>
    public class RoadLink : IRenderable
    {
        private const double MetersPerDegree = 111195;
        private static readonly Pen LinkPen = new Pen(Color.DarkOrange, 4);

        public long LinkId { get; internal set; }
        public long WayId { get; internal set; }
        public TravelDirection DirectionOfTravel { get; internal set; }
        public LatLon FirstPoint { get; internal set; }
        public LatLon LastPoint { get; internal set; }
        public string[] Names { get; internal set; }
        public RoadCategory Category { get; internal set; }
        public LinkFlags Flags { get; internal set; }

        internal long FirstNode { get; set; }
        internal long LastNode { get; set; }

        internal string Name
        {
            get { return Names.Length > 0 ? Names[0] : "unnamed road"; }
        }

        /// <summary>
        /// Whether the link may be travelled forward (from FirstPoint to LastPoint) or backward.
        /// </summary>
        internal bool Allows(bool forward)
        {
            return DirectionOfTravel != (forward ? TravelDirection.Backward : TravelDirection.Forward);
        }

        /// <summary>
        /// Meters from p to the nearest point of the link; fraction tells where that point lies,
        /// 0 at FirstPoint and 1 at LastPoint.
        /// </summary>
        internal double DistanceTo(LatLon p, out double fraction)
        {
            double scale = Math.Cos(p.Latitude * Math.PI / 180);
            double ax = (FirstPoint.Longitude - p.Longitude) * scale, ay = FirstPoint.Latitude - p.Latitude;
            double bx = (LastPoint.Longitude - p.Longitude) * scale, by = LastPoint.Latitude - p.Latitude;
            double dx = bx - ax, dy = by - ay;
            double lengthSquared = dx * dx + dy * dy;
            fraction = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, -(ax * dx + ay * dy) / lengthSquared));
            double x = ax + fraction * dx, y = ay + fraction * dy;
            return Math.Sqrt(x * x + y * y) * MetersPerDegree;
        }

        internal LatLon PointAt(double fraction)
        {
            return new LatLon(FirstPoint.Latitude + fraction * (LastPoint.Latitude - FirstPoint.Latitude),
                              FirstPoint.Longitude + fraction * (LastPoint.Longitude - FirstPoint.Longitude));
        }

        public void Render(Graphics graphics, Func<LatLon, PointF> toScreen)
        {
            graphics.DrawLine(LinkPen, toScreen(FirstPoint), toScreen(LastPoint));
        }
    }
}
