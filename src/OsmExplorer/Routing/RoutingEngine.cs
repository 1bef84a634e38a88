using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OsmExplorer.Exceptions;
using OsmExplorer.Spatial;
using OsmExplorer.Units;

namespace OsmExplorer.Routing
{
    /// <summary>
    /// Keeps the stops and finds the best path through them, start, added stops in their order,
    /// end, over the road links of the database, by the rules of vehicleType.
    /// </summary>
    public class RoutingEngine
    {
        /// <summary>
        /// How far, in degrees, around the stops the road network is read.
        /// </summary>
        private const double SearchMargin = 0.02;

        /// <summary>
        /// The cost added for leaving a via stop back the way the route came in, when AvoidUTurns
        /// is set: high enough that any other way is taken, where one exists.
        /// </summary>
        private const double UTurnPenalty = 1e7;

        // Cost factors by RoadCategory (Motorway, Trunk, Primary, Secondary, Tertiary,
        // Residential, Service): motor vehicles favour the major roads; scooters may not use
        // motorways or trunk roads, shun primary roads and prefer the lower-traffic ones.
        private static readonly double[] MotorFactors = { 1, 1, 1, 1.1, 1.2, 1.3, 1.5 };
        private static readonly double[] ScooterFactors = { double.PositiveInfinity, double.PositiveInfinity, 3, 1.5, 1.2, 1, 1.2 };

        private readonly List<RouteStop> m_Stops = new List<RouteStop>();
        private RouteStop m_Start;
        private RouteStop m_End;

        public RoutingStrategy Strategy { get; set; }

        public bool AvoidUTurns { get; set; }

        public bool AvoidTollRoads { get; set; }

        public VehicleType vehicleType { get; set; }

        public void AddStop(ref RouteStop stop)
        {
            stop = PlaceOnRoad(stop);
            m_Stops.Add(stop);
        }

        public void SetStart(ref RouteStop stop)
        {
            stop = PlaceOnRoad(stop);
            m_Start = stop;
        }

        public void SetEnd(ref RouteStop stop)
        {
            stop = PlaceOnRoad(stop);
            m_End = stop;
        }

        public void DeleteStop(RouteStop stop)
        {
            if (m_Start == stop)
                m_Start = null;
            if (m_End == stop)
                m_End = null;
            m_Stops.Remove(stop);
        }

        public void ClearStops()
        {
            m_Start = null;
            m_End = null;
            m_Stops.Clear();
        }

        public RouteResult CalculateRoute()
        {
            Stopwatch watch = Stopwatch.StartNew();
            if (m_Start == null)
                throw new RoutingException("No route start is set.");
            if (m_End == null)
                throw new RoutingException("No route end is set.");
            var stops = new List<RouteStop> { m_Start };
            stops.AddRange(m_Stops);
            stops.Add(m_End);

            RouteResult result = Route(ReadGraph(stops), stops);
            result.AlgorithmRuntime = watch.Elapsed;
            return result;
        }

        /// <summary>
        /// Routes every ordered pair of the stops: the start, the added stops and the end, those
        /// that are set.
        /// </summary>
        public RouteResultMatrix CalculateManyToMany()
        {
            Stopwatch watch = Stopwatch.StartNew();
            var stops = new List<RouteStop>();
            if (m_Start != null)
                stops.Add(m_Start);
            stops.AddRange(m_Stops);
            if (m_End != null)
                stops.Add(m_End);
            if (stops.Count < 2)
                throw new RoutingException("At least two stops are needed for a route matrix.");

            Dictionary<long, List<RoutePiece>> graph = ReadGraph(stops);
            var results = new RouteResult[stops.Count, stops.Count];
            for (int i = 0; i < stops.Count; i++)
            {
                for (int j = 0; j < stops.Count; j++)
                {
                    if (i != j)
                    {
                        results[i, j] = Route(graph, new List<RouteStop> { stops[i], stops[j] });
                        results[i, j].AlgorithmRuntime = watch.Elapsed;
                    }
                }
            }
            return new RouteResultMatrix(results);
        }

        /// <summary>
        /// The stop moved onto the nearest road. Where no road is near, or the database fails, the
        /// stop is kept as it is, and routing through it reports that.
        /// </summary>
        private static RouteStop PlaceOnRoad(RouteStop stop)
        {
            try
            {
                double fraction;
                RoadLink link = SpatialQuery.QueryLink(stop.Location);
                link.DistanceTo(stop.Location, out fraction);
                return new RouteStop(link.PointAt(fraction)) { Link = link, Fraction = fraction, RenderPen = stop.RenderPen };
            }
            catch (DatabaseException)
            {
                return stop;
            }
        }

        /// <summary>
        /// The links around the stops, each direction that may be travelled keyed by the node it
        /// leaves from.
        /// </summary>
        private static Dictionary<long, List<RoutePiece>> ReadGraph(List<RouteStop> stops)
        {
            RouteStop offRoad = stops.FirstOrDefault(s => s.Link == null);
            if (offRoad != null)
                throw new RoutingException("No road was found near the stop at " + offRoad.Location + ".");

            var box = new BoundingBox(stops.Min(s => s.Location.Latitude) - SearchMargin, stops.Min(s => s.Location.Longitude) - SearchMargin,
                                      stops.Max(s => s.Location.Latitude) + SearchMargin, stops.Max(s => s.Location.Longitude) + SearchMargin);
            var graph = new Dictionary<long, List<RoutePiece>>();
            try
            {
                foreach (RoadLink link in SpatialQuery.QueryLinks(box, QueryMode.Regular))
                {
                    if (link.Allows(true))
                        AddPiece(graph, new RoutePiece(link, true, 0, 1));
                    if (link.Allows(false))
                        AddPiece(graph, new RoutePiece(link, false, 1, 0));
                }
            }
            catch (DatabaseException e)
            {
                throw new RoutingException(e.Message, e);
            }
            return graph;
        }

        private static void AddPiece(Dictionary<long, List<RoutePiece>> graph, RoutePiece piece)
        {
            List<RoutePiece> pieces;
            if (!graph.TryGetValue(piece.StartNode, out pieces))
                graph[piece.StartNode] = pieces = new List<RoutePiece>();
            pieces.Add(piece);
        }

        private RouteResult Route(Dictionary<long, List<RoutePiece>> graph, List<RouteStop> stops)
        {
            var legs = new List<List<RoutePiece>>();
            for (int i = 0; i + 1 < stops.Count; i++)
            {
                bool? arrivedForward = AvoidUTurns && i > 0 ? legs[i - 1].Last().Forward : (bool?)null;
                List<RoutePiece> leg = FindLeg(graph, stops[i], stops[i + 1], arrivedForward);
                if (leg == null)
                    throw new RoutingException("No route for " + vehicleType + " was found from " + stops[i].Location + " to " + stops[i + 1].Location + ".");
                legs.Add(leg);
            }
            return new RouteResult(stops[0].Location, stops[stops.Count - 1].Location, legs);
        }

        /// <summary>
        /// Dijkstra's search from one stop to the next over the pieces of the links, so that
        /// turning back along the link just travelled can be told. With AvoidUTurns that costs
        /// UTurnPenalty, and so does leaving the first stop against arrivedForward, the way the
        /// route came in. Null where no path exists for this vehicle.
        /// </summary>
        private List<RoutePiece> FindLeg(Dictionary<long, List<RoutePiece>> graph, RouteStop from, RouteStop to, bool? arrivedForward)
        {
            var best = new Dictionary<RoutePiece, double>();
            var previous = new Dictionary<RoutePiece, RoutePiece>();
            var ids = new Dictionary<RoutePiece, int>();
            var queue = new SortedSet<Tuple<double, int>>();
            var states = new List<RoutePiece>();
            Action<RoutePiece, RoutePiece, double> reach = (piece, before, cost) =>
            {
                double known;
                if (double.IsInfinity(cost) || (best.TryGetValue(piece, out known) && known <= cost))
                    return;
                int id;
                if (ids.TryGetValue(piece, out id))
                    queue.Remove(Tuple.Create(known, id));
                else
                {
                    ids[piece] = id = states.Count;
                    states.Add(piece);
                }
                best[piece] = cost;
                previous[piece] = before;
                queue.Add(Tuple.Create(cost, id));
            };

            // Leave the first stop either way along its link, and end at the next stop, coming in
            // from either end of its link or, on the same link, directly.
            var arrivals = new List<RoutePiece>();
            var finals = new List<RoutePiece>();
            foreach (bool forward in new[] { true, false })
            {
                if (to.Link.Allows(forward))
                    arrivals.Add(new RoutePiece(to.Link, forward, forward ? 0 : 1, to.Fraction));
                if (!from.Link.Allows(forward))
                    continue;
                double penalty = arrivedForward.HasValue && arrivedForward.Value != forward ? UTurnPenalty : 0;
                var departure = new RoutePiece(from.Link, forward, from.Fraction, forward ? 1 : 0);
                reach(departure, null, Cost(departure) + penalty);
                if (from.Link.LinkId == to.Link.LinkId && (to.Fraction >= from.Fraction) == forward)
                {
                    var direct = new RoutePiece(from.Link, forward, from.Fraction, to.Fraction);
                    finals.Add(direct);
                    reach(direct, null, Cost(direct) + penalty);
                }
            }
            finals.AddRange(arrivals);

            while (queue.Count > 0)
            {
                Tuple<double, int> next = queue.Min;
                queue.Remove(next);
                RoutePiece piece = states[next.Item2];
                if (finals.Contains(piece))
                {
                    var path = new List<RoutePiece>();
                    for (; piece != null; piece = previous[piece])
                        path.Insert(0, piece);
                    return path;
                }

                List<RoutePiece> onward;
                graph.TryGetValue(piece.EndNode, out onward);
                foreach (RoutePiece after in (onward ?? new List<RoutePiece>()).Concat(arrivals.Where(a => a.StartNode == piece.EndNode)))
                {
                    double turn = AvoidUTurns && after.Link.LinkId == piece.Link.LinkId ? UTurnPenalty : 0;
                    reach(after, piece, next.Item1 + Cost(after) + turn);
                }
            }
            return null;
        }

        /// <summary>
        /// What travelling the piece costs: seconds for Fastest, meters for Shortest, times the
        /// vehicle's factor for the link. Infinite where the vehicle may not go.
        /// </summary>
        private double Cost(RoutePiece piece)
        {
            LinkFlags flags = piece.Link.Flags;
            bool barred = !flags.MotorVehicleAccess
                || (vehicleType == VehicleType.Delivery && !flags.DeliveryAccess)
                || (vehicleType == VehicleType.Truck && !flags.TruckAccess)
                || (vehicleType == VehicleType.Hazmat && (!flags.HazmatAccess || flags.Tunnel))
                || (vehicleType == VehicleType.Scooter && !flags.MopedAccess);
            if (barred)
                return double.PositiveInfinity;

            double factor = (vehicleType == VehicleType.Scooter ? ScooterFactors : MotorFactors)[(int)piece.Link.Category];
            if (flags.PrivateAccess)
                factor *= 100;
            if (AvoidTollRoads && flags.Tollway)
                factor *= 1000;
            return factor * (Strategy == RoutingStrategy.Fastest ? piece.Seconds : piece.Meters);
        }
    }
}
