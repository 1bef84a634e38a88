/*
 * Drives the routing engine over the sample grid and checks the chosen roads, distances, times,
 * direction kinds and error messages for each vehicle type and option. One helper builds an engine
 * from a start, optional via points and an end, and another joins the direction messages so that a
 * whole route compares as one string. Settings are changed between CalculateRoute calls on the
 * same engine, so each result reflects the options set at its call. Further tests work the main
 * form through its private menu handlers by reflection and wait on its background worker.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MapDemo;
using OsmExplorer.Exceptions;
using OsmExplorer.Routing;
using OsmExplorer.Spatial;
using Xunit;

namespace OsmExplorer.Tests
{
    public class RoutingTests
    {
        /// <summary>
        /// Stops go by ref because the engine may hand back a different stop instance for each one;
        /// via stops are added in order between the start and the end.
        /// </summary>
        private static RoutingEngine Engine(VehicleType vehicle, LatLon start, LatLon end, params LatLon[] via)
        {
            var engine = new RoutingEngine { vehicleType = vehicle };
            var stop = new RouteStop(start);
            engine.SetStart(ref stop);
            foreach (LatLon point in via)
            {
                stop = new RouteStop(point);
                engine.AddStop(ref stop);
            }
            stop = new RouteStop(end);
            engine.SetEnd(ref stop);
            return engine;
        }

        private static string Roads(RouteResult result)
        {
            // Joining the messages with " | " puts the whole route into an assertion failure.
            return string.Join(" | ", result.Directions.Select(d => d.DirectionMsg));
        }

        [Fact]
        public void AutoFastestTakesTheMotorwayAndShortestOrAvoidingTollsKeepsToMainStreet()
        {
            // Both points sit on Main Street near its two ends, 5.8 columns apart.
            RoutingEngine engine = Engine(VehicleType.Auto, SampleNetwork.At(1, 0.1), SampleNetwork.At(1, 5.9));
            RouteResult fastest = engine.CalculateRoute();
            engine.Strategy = RoutingStrategy.Shortest;
            RouteResult shortest = engine.CalculateRoute();
            // Strategy goes back to Fastest so that only the toll setting differs from the first
            // route; with tolls avoided, the fastest route keeps to Main Street.
            engine.Strategy = RoutingStrategy.Fastest;
            engine.AvoidTollRoads = true;

            Assert.Equal("Depart on Main Street | Turn left onto 1st Street | Turn left onto I-99 | Turn left onto 7th Street | Turn left onto Main Street | Arrive at destination", Roads(fastest));
            Assert.Equal(3753, fastest.TravelDistance.Meters, 0);
            Assert.Equal("Depart on Main Street | Arrive at destination", Roads(shortest));
            Assert.Equal(2470, shortest.TravelDistance.Meters, 0);
            // Time is distance over 30 mph: 2470 / (30 × 0.44704) ≈ 184 seconds.
            Assert.Equal(2470 / (30 * 0.44704), shortest.TravelTime.TotalSeconds, 0);
            Assert.Equal(Roads(shortest), Roads(engine.CalculateRoute()));
        }

        [Fact]
        public void ScooterAvoidsTheMotorwayAndMainStreet()
        {
            // The scooter departs and arrives on Main Street but leaves it at 3rd and 7th Streets,
            // going north along Elm Street between them.
            RoutingEngine engine = Engine(VehicleType.Scooter, SampleNetwork.At(1, 0.1), SampleNetwork.At(1, 5.9));

            Assert.Equal("Depart on Main Street | Turn left onto 3rd Street | Turn right onto Elm Street | Turn right onto 7th Street | Turn right onto Main Street | Arrive at destination", Roads(engine.CalculateRoute()));
        }

        [Fact]
        public void HazmatLeavesTheMotorwayBeforeTheTunnel()
        {
            // From the motorway at column 4.5 the auto stays on it as far as 7th Street; the
            // hazmat vehicle must leave earlier at 5th Street.
            RoutingEngine engine = Engine(VehicleType.Auto, SampleNetwork.At(0, 4.5), SampleNetwork.At(1, 5.9));
            RouteResult auto = engine.CalculateRoute();
            engine.vehicleType = VehicleType.Hazmat;

            Assert.Equal("Depart on I-99 | Turn left onto 7th Street | Turn left onto Main Street | Arrive at destination", Roads(auto));
            Assert.Equal("Depart on I-99 | Turn right onto 5th Street | Turn right onto Main Street | Arrive at destination", Roads(engine.CalculateRoute()));
        }

        [Theory]
        [InlineData(VehicleType.Truck, 2, "Depart on Elm Street | Turn left onto 4th Street | Turn right onto Oak Street | Turn right onto 5th Street | Turn left onto Elm Street | Arrive at destination")]
        [InlineData(VehicleType.Delivery, 3, "Depart on Oak Street | Turn left onto 4th Street | Turn right onto North Avenue | Turn right onto 5th Street | Turn left onto Oak Street | Arrive at destination")]
        public void TrucksGoRoundTheStreetClosedToThem(VehicleType vehicle, int row, string expected)
        {
            // Both rows start as Auto to confirm that the direct route is one street, a Depart
            // then an Arrive, before the vehicle type is switched.
            RoutingEngine engine = Engine(VehicleType.Auto, SampleNetwork.At(row, 2.5), SampleNetwork.At(row, 4.5));
            RouteResult auto = engine.CalculateRoute();
            engine.vehicleType = vehicle;

            Assert.Equal(2, auto.Directions.Count);
            Assert.Equal(expected, Roads(engine.CalculateRoute()));
        }

        [Fact]
        public void AvoidUTurnsGoesRoundTheBlockAfterAViaStop()
        {
            // Start at column 0.3, end at 0.7 and a via stop at 1.5, all on Elm Street; the via
            // stop lies beyond the end, so heading from it to the end means reversing.
            RoutingEngine engine = Engine(VehicleType.Auto, SampleNetwork.At(2, 0.3), SampleNetwork.At(2, 0.7), SampleNetwork.At(2, 1.5));
            RouteResult turning = engine.CalculateRoute();
            engine.AvoidUTurns = true;
            RouteResult avoiding = engine.CalculateRoute();

            // Reaching the via stop adds an Arrive step, and the next leg opens with a U-turn
            // instead of a Depart.
            Assert.Equal(new[] { MovementType.Depart, MovementType.Arrive, MovementType.UTurn, MovementType.Arrive }, turning.Directions.Select(d => d.Movement).ToArray());
            // 511 m from 0.3 to the via stop at 1.5, then 852 − 511 = 341 m back to 0.7.
            Assert.Equal(511, turning.Directions[1].CumulativeDistance.Meters, 0);
            Assert.Equal(852, turning.TravelDistance.Meters, 0);
            Assert.Equal("Depart on Elm Street | Arrive at stop 1 | Continue onto Elm Street | Turn left onto 3rd Street | Turn left onto Oak Street | Turn left onto 2nd Street | Turn right onto Elm Street | Arrive at destination", Roads(avoiding));
            // Going round the block instead of turning costs 2389 m against 852 m.
            Assert.Equal(2389, avoiding.TravelDistance.Meters, 0);
        }

        /// <summary>
        /// Right-clicks the program's map at point and runs the menu item's handler.
        /// </summary>
        private static void Click(MainForm form, string handler, LatLon point)
        {
            // The private cursor field is given the point a right-click would have recorded, and
            // then the handler is invoked with a null sender.
            typeof(MainForm).GetField("m_CursorPosition", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, point);
            typeof(MainForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            var worker = (BackgroundWorker)typeof(MainForm).GetField("RouteWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // Routing runs on a background worker; pumping messages until it finishes lets its
            // completion handler run on this thread before the results are read.
            while (worker.IsBusy)
                Application.DoEvents();
        }

        [Fact]
        public void TheProgramAvoidsUTurnsForSemiTrucksAndOtherwiseAsTheCheckboxSays()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Click(form, "SetStart_Click", SampleNetwork.At(2, 0.3));
                Click(form, "SetEnd_Click", SampleNetwork.At(2, 0.7));
                Click(form, "AddStop_Click", SampleNetwork.At(2, 1.5));
                FieldInfo results = typeof(MainForm).GetField("m_Results", BindingFlags.NonPublic | BindingFlags.Instance);

                // With the start, end and via stop set above, the second truck type yields the
                // 2389 m round-the-block route and the auto yields the 852 m U-turn route.
                Click(form, "RouteTruck2_Click", SampleNetwork.At(3, 3));
                Assert.Equal(2389, ((RouteResult)results.GetValue(form)).TravelDistance.Meters, 0);
                Click(form, "RouteAuto_Click", SampleNetwork.At(3, 3));
                Assert.Equal(852, ((RouteResult)results.GetValue(form)).TravelDistance.Meters, 0);
                Click(form, "ClearRenderCollection_Click", SampleNetwork.At(3, 3));
            }
        }

        [Fact]
        public void StopsArePlacedOnTheNearestRoadAndDeletedByThatInstance()
        {
            var engine = new RoutingEngine();
            var asked = new RouteStop(SampleNetwork.At(1, 0.5));
            RouteStop stop = asked;
            engine.SetStart(ref stop);
            var end = new RouteStop(SampleNetwork.At(1, 0.9));
            engine.SetEnd(ref end);

            // SetStart hands back a new instance moved onto the road: the point asked at latitude
            // 40.0052 lies on Main Street's line at 40.005.
            Assert.NotSame(asked, stop);
            Assert.Equal(40.005, stop.Location.Latitude, 9);
            // Columns 0.5 to 0.9 are 0.002 degrees of longitude, about 170 m at this latitude.
            Assert.Equal(170, engine.CalculateRoute().TravelDistance.Meters, 0);
            // DeleteStop is given the instance handed back by SetStart; afterwards the route has
            // no start, and the message says so.
            engine.DeleteStop(stop);
            Assert.Contains("start", Assert.Throws<RoutingException>(() => engine.CalculateRoute()).Message);
        }

        [Fact]
        public void ResultsWindowListsTheStatsAndDirections()
        {
            RouteResult result = Engine(VehicleType.Auto, SampleNetwork.At(0, 4.5), SampleNetwork.At(1, 5.9)).CalculateRoute();

            using (var window = new RouteResultsWindow(result))
            {
                var rows = ((DataGridView)window.Controls[0]).Rows.Cast<DataGridViewRow>().Select(r => string.Join(";", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToList();
                // Rows 0 to 7 hold the summary stats and the directions follow, so row 9 is the
                // second direction; the distance row shows miles to two decimals with an empty
                // third cell.
                Assert.Equal("Distance;0.77 miles;", rows[3]);
                Assert.Equal("Turn left onto 7th Street;0.40;0 min.", rows[9]);
                Assert.Equal(8 + result.Directions.Count, rows.Count);
            }
        }

        [Fact]
        public void ManyToManyRoutesEveryOrderedPairOfStops()
        {
            // The via stop is on Elm Street at column 2.5, which makes a 3 by 3 matrix.
            RoutingEngine engine = Engine(VehicleType.Auto, SampleNetwork.At(1, 0.1), SampleNetwork.At(1, 5.9), SampleNetwork.At(2, 2.5));
            RouteResultMatrix matrix = engine.CalculateManyToMany();
            engine.Strategy = RoutingStrategy.Fastest;

            Assert.Equal(3, matrix.StopCount);
            Assert.Null(matrix[1, 1]);
            // matrix[0, 2] matches the fastest start-to-end distance found in the first test, so
            // index 0 is the start and 2 the end, and a stop to itself has no result.
            Assert.Equal(3753, matrix[0, 2].TravelDistance.Meters, 0);
            Assert.Equal(matrix[0, 1].EndLocation, matrix[2, 1].EndLocation);
        }

        [Fact]
        public void EveryFailureToRouteIsARoutingException()
        {
            // Each failure is told apart by its message: a missing end, an end with no road near
            // it, an end the vehicle may not reach, and the database being down.
            var engine = new RoutingEngine();
            var start = new RouteStop(SampleNetwork.At(1, 0.5));
            engine.SetStart(ref start);
            Assert.Contains("end", Assert.Throws<RoutingException>(() => engine.CalculateRoute()).Message);

            var far = new RouteStop(SampleNetwork.At(1, 30));
            engine.SetEnd(ref far);
            // Column 30 is far from the grid, so the lookup for the nearest road finds none and
            // the error arrives as a RoutingException.
            Assert.Contains("No road", Assert.Throws<RoutingException>(() => engine.CalculateRoute()).Message);

            var motorway = new RouteStop(SampleNetwork.At(0, 1.5));
            engine.SetEnd(ref motorway);
            engine.vehicleType = VehicleType.Scooter;
            // The end on the motorway is reachable by car, but a scooter has no allowed link to
            // it.
            Assert.Contains("No route for Scooter", Assert.Throws<RoutingException>(() => engine.CalculateRoute()).Message);

            // With the connection refused, the routing call raises a RoutingException whose
            // message names the database.
            SampleNetwork.WithDatabaseDown(() => Assert.Contains("database", Assert.Throws<RoutingException>(() => engine.CalculateRoute()).Message));
        }
    }
}
