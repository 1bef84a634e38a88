/*
 * Builds a finished route from the lists of RoutePiece that the search finds for each leg. The
 * RouteResult constructor walks every piece in order and adds its meters and seconds to running
 * totals. It appends the point where the piece ends to the drawn path. It adds a Direction when a
 * road name changes, a leg begins or a U-turn happens, plus an arrival at the end of each leg.
 * Turn sorts the change of heading between consecutive pieces into a movement, Message gives its
 * wording, and Render draws the path as one polyline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OsmExplorer.Rendering;
using OsmExplorer.Spatial;
using OsmExplorer.Units;

namespace OsmExplorer.Routing
{
    /// <summary>
    /// The part of one link that a route travels, from fraction From to fraction To of the link.
    /// </summary>
    internal class RoutePiece
    {
        public RoutePiece(RoadLink link, bool forward, double from, double to)
        {
            Link = link;
            Forward = forward;
            From = from;
            To = to;
        }

        public RoadLink Link { get; }
        public bool Forward { get; }
        public double From { get; }
        public double To { get; }

        public double Meters
        {
            // Abs keeps reverse pieces positive: From 0.25 To 1, or From 1 To 0.25, on a 400 m
            // link both give 300 m.
            get { return Math.Abs(To - From) * Link.Flags.TravelDistance.Meters; }
        }

        public double Seconds
        {
            // At 10 m/s, 300 m takes 30 s.
            get { return Meters / Link.Flags.TravelSpeed.SpeedValue(SpeedUnits.MetersPerSecond); }
        }

        public double Heading
        {
            // The bearing of the whole link in the direction of travel, whatever part of it the
            // piece covers.
            get { return Forward ? Link.FirstPoint.BearingTo(Link.LastPoint) : Link.LastPoint.BearingTo(Link.FirstPoint); }
        }

        /// <summary>
        /// The node the piece leaves from when it runs the whole link.
        /// </summary>
        public long StartNode
        {
            get { return Forward ? Link.FirstNode : Link.LastNode; }
        }

        public long EndNode
        {
            get { return Forward ? Link.LastNode : Link.FirstNode; }
        }
    }

    /// <summary>
    /// A calculated route through its stops, drawn as its path.
    /// </summary>
    public class RouteResult : IRenderable
    {
        private static readonly Pen RoutePen = new Pen(Color.FromArgb(160, Color.MediumBlue), 5);
        private readonly List<LatLon> m_Path;

        /// <summary>
        /// Builds the totals, the path and the directions from the pieces of each leg; consecutive
        /// pieces of one road make one direction, but for a U-turn.
        /// </summary>
        internal RouteResult(LatLon start, LatLon end, List<List<RoutePiece>> legs)
        {
            StartLocation = start;
            EndLocation = end;
            Directions = new List<Direction>();
            // The path begins at the start location, and each piece then adds the point at its To
            // fraction.
            m_Path = new List<LatLon> { start };

            double meters = 0, seconds = 0, heading = 0;
            // Null until the first piece, so that piece is always a Depart.
            string road = null;
            for (int leg = 0; leg < legs.Count; leg++)
            {
                bool newLeg = true;
                foreach (RoutePiece piece in legs[leg])
                {
                    string name = piece.Link.Name;
                    MovementType movement = road == null ? MovementType.Depart : Turn(heading, piece.Heading);
                    // A direction carries the totals before its piece. Same-named pieces merge
                    // unless a leg starts or the turn is a U-turn, so a Left or Right between
                    // pieces with an unchanged name gives no direction.
                    if (road == null || name != road || newLeg || movement == MovementType.UTurn)
                        Directions.Add(new Direction(movement, Message(movement) + name, new Distance(meters), TimeSpan.FromSeconds(seconds)));
                    road = name;
                    heading = piece.Heading;
                    newLeg = false;
                    meters += piece.Meters;
                    seconds += piece.Seconds;
                    m_Path.Add(piece.Link.PointAt(piece.To));
                }
                // With three legs, the first two end with "Arrive at stop 1" and "Arrive at stop
                // 2", and the last with the destination.
                string arrival = leg == legs.Count - 1 ? "Arrive at destination" : "Arrive at stop " + (leg + 1);
                Directions.Add(new Direction(MovementType.Arrive, arrival, new Distance(meters), TimeSpan.FromSeconds(seconds)));
            }
            TravelDistance = new Distance(meters);
            TravelTime = TimeSpan.FromSeconds(seconds);
        }

        public LatLon StartLocation { get; }

        public LatLon EndLocation { get; }

        public Distance TravelDistance { get; }

        public TimeSpan TravelTime { get; }

        /// <summary>
        /// How long the calculation took.
        /// </summary>
        public TimeSpan AlgorithmRuntime { get; internal set; }

        public List<Direction> Directions { get; }

        public void Render(Graphics graphics, Func<LatLon, PointF> toScreen)
        {
            graphics.DrawLines(RoutePen, m_Path.Select(toScreen).ToArray());
        }

        private static MovementType Turn(double fromHeading, double toHeading)
        {
            // Normalises the change to −180..180: from 350° to 10° gives ((−340 % 360) + 540) %
            // 360 − 180 = 20, a Continue; from 10° to 100° gives 90, a Right.
            double delta = ((toHeading - fromHeading) % 360 + 540) % 360 - 180;
            // Within 30° either way is Continue and 150° or more is a U-turn; in between, a
            // positive change is right and a negative one is left.
            if (Math.Abs(delta) <= 30)
                return MovementType.Continue;
            if (Math.Abs(delta) >= 150)
                return MovementType.UTurn;
            return delta > 0 ? MovementType.Right : MovementType.Left;
        }

        private static string Message(MovementType movement)
        {
            switch (movement)
            {
                case MovementType.Depart: return "Depart on ";
                case MovementType.Left: return "Turn left onto ";
                case MovementType.Right: return "Turn right onto ";
                case MovementType.UTurn: return "Make a U-turn onto ";
                // Continue and any other movement share this wording.
                default: return "Continue onto ";
            }
        }
    }
}
