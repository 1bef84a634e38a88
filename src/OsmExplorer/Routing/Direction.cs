using System;
using OsmExplorer.Units;

namespace OsmExplorer.Routing
{
    /// <summary>
    /// One step of the turn-by-turn directions, with the distance and time travelled before it.
    /// </summary>
    public class Direction
    {
        internal Direction(MovementType movement, string message, Distance cumulativeDistance, TimeSpan cumulativeTravelTime)
        {
            Movement = movement;
            DirectionMsg = message;
            CumulativeDistance = cumulativeDistance;
            CumulativeTravelTime = cumulativeTravelTime;
        }

        public MovementType Movement { get; }

        public string DirectionMsg { get; }

        public Distance CumulativeDistance { get; }

        public TimeSpan CumulativeTravelTime { get; }
    }
}
