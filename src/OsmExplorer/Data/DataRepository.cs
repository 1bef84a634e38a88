/*
 * Reads the road database with Npgsql. Query opens a new connection for each call, lets an
 * optional bind callback add parameters, and passes each result row to read. It turns Npgsql,
 * InvalidOperationException and ArgumentException failures into a DatabaseException. WrappingBox
 * runs one aggregate query over the nodes and keeps its result; ReadLinks runs LinkSql with the
 * edges of a box and builds a RoadLink from each row.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Npgsql;
using OsmExplorer.Exceptions;
using OsmExplorer.Spatial;
using OsmExplorer.Units;

namespace OsmExplorer.Data
{
    /// <summary>
    /// The road database (schema.sql), reached through the connection string named "OsmExplorer"
    /// in the program's configuration file.
    /// </summary>
    public static class DataRepository
    {
        /// <summary>
        /// Keeps a link when the latitude and longitude span of its two end nodes overlaps the box,
        /// so a link crossing the box with both ends outside still matches: ends at latitude 9 and
        /// 11 pass a box from 9.5 to 10.5. ReadLinks reads the columns by position, so their order
        /// here must match its ordinals 0 to 24.
        /// </summary>
        private const string LinkSql =
            "SELECT l.link_id, l.way_id, l.direction, l.category, l.names, l.speed_mph, a.lat, a.lon, b.lat, b.lon, " +
            "l.from_node, l.to_node, l.tollway, l.tunnel, l.bridge, l.private_access, l.permissive_access, " +
            "l.motor_vehicle_access, l.bicycle_access, l.moped_access, l.hazmat_access, l.truck_access, " +
            "l.delivery_access, l.stop_sign, l.traffic_signal " +
            "FROM links l JOIN nodes a ON a.node_id = l.from_node JOIN nodes b ON b.node_id = l.to_node " +
            "WHERE greatest(a.lat, b.lat) >= @south AND least(a.lat, b.lat) <= @north " +
            "AND greatest(a.lon, b.lon) >= @west AND least(a.lon, b.lon) <= @east";

        private static BoundingBox s_WrappingBox;

        /// <summary>
        /// The extent of all the nodes in the database, read once.
        /// </summary>
        public static BoundingBox WrappingBox
        {
            get
            {
                if (s_WrappingBox == null)
                {
                    // The aggregate returns one row, so read runs once; no bind callback is passed
                    // because the query has no parameters.
                    Query("SELECT min(lat), min(lon), max(lat), max(lon) FROM nodes", null, reader =>
                        s_WrappingBox = new BoundingBox(reader.GetDouble(0), reader.GetDouble(1), reader.GetDouble(2), reader.GetDouble(3)));
                }
                return s_WrappingBox;
            }
        }

        /// <summary>
        /// The links that reach into box.
        /// </summary>
        internal static List<RoadLink> ReadLinks(BoundingBox box)
        {
            var links = new List<RoadLink>();
            Query(LinkSql, command =>
            {
                // Names without the @ prefix bind to @south, @west, @north and @east in LinkSql.
                command.Parameters.AddWithValue("south", box.South);
                command.Parameters.AddWithValue("west", box.West);
                command.Parameters.AddWithValue("north", box.North);
                command.Parameters.AddWithValue("east", box.East);
            }, r =>
            {
                // Columns 6 to 9 are the positions of the from node and the to node, which become
                // FirstPoint and LastPoint.
                var first = new LatLon(r.GetDouble(6), r.GetDouble(7));
                var last = new LatLon(r.GetDouble(8), r.GetDouble(9));
                // Enum.Parse throws ArgumentException for text that names no member; since read
                // runs inside Query's try, that becomes a DatabaseException. TravelDistance is the
                // straight line between the end nodes, and the speed column is taken as miles per
                // hour.
                links.Add(new RoadLink
                {
                    LinkId = r.GetInt64(0),
                    WayId = r.GetInt64(1),
                    DirectionOfTravel = (TravelDirection)Enum.Parse(typeof(TravelDirection), r.GetString(2)),
                    Category = (RoadCategory)Enum.Parse(typeof(RoadCategory), r.GetString(3)),
                    Names = (string[])r.GetValue(4),
                    FirstPoint = first,
                    LastPoint = last,
                    FirstNode = r.GetInt64(10),
                    LastNode = r.GetInt64(11),
                    Flags = new LinkFlags
                    {
                        TravelSpeed = new Speed(r.GetDouble(5), SpeedUnits.MilesPerHour),
                        TravelDistance = first.DistanceTo(last),
                        Tollway = r.GetBoolean(12),
                        Tunnel = r.GetBoolean(13),
                        Bridge = r.GetBoolean(14),
                        PrivateAccess = r.GetBoolean(15),
                        PermissiveAccess = r.GetBoolean(16),
                        MotorVehicleAccess = r.GetBoolean(17),
                        BicycleAccess = r.GetBoolean(18),
                        MopedAccess = r.GetBoolean(19),
                        HazmatAccess = r.GetBoolean(20),
                        TruckAccess = r.GetBoolean(21),
                        DeliveryAccess = r.GetBoolean(22),
                        StopSign = r.GetBoolean(23),
                        TrafficSignal = r.GetBoolean(24)
                    }
                });
            });
            // Empty when no link reaches into the box.
            return links;
        }

        private static void Query(string sql, Action<NpgsqlCommand> bind, Action<NpgsqlDataReader> read)
        {
            // The connection string is looked up on every call.
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["OsmExplorer"];
            if (setting == null)
                throw new DatabaseException("The connection string \"OsmExplorer\" is missing from the configuration file.");
            try
            {
                // The connection and command are disposed even when bind or read throws.
                using (var connection = new NpgsqlConnection(setting.ConnectionString))
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    connection.Open();
                    bind?.Invoke(command);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        // read runs inside the try while the reader is open, so its failures of
                        // the filtered types are wrapped too.
                        while (reader.Read())
                            read(reader);
                    }
                }
            }
            catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException || e is ArgumentException)
            {
                // The original exception is kept as the inner exception.
                throw new DatabaseException("The road database could not be read: " + e.Message, e);
            }
        }
    }
}
