using System.Collections.Generic;
using System.Linq;
using OsmExplorer.Data;
using OsmExplorer.Exceptions;

namespace OsmExplorer.Spatial
{
    public enum QueryMode
    {
        /// <summary>
        /// Every link that reaches into the box.
        /// </summary>
        Regular
    }

    public static class SpatialQuery
    {
        /// <summary>
        /// How far, in degrees, QueryLink looks around its point.
        /// </summary>
        private const double SearchRadius = 0.005;

        /// <summary>
        /// The link nearest to point. Throws DatabaseException where none is near or the database
        /// fails.
        /// </summary>
        public static RoadLink QueryLink(LatLon point)
        {
            double fraction;
            RoadLink nearest = QueryLinks(new BoundingBox(point, SearchRadius), QueryMode.Regular)
                .OrderBy(link => link.DistanceTo(point, out fraction))
                .FirstOrDefault();
            if (nearest == null)
                throw new DatabaseException("No road link was found near " + point + ".");
            return nearest;
        }

        public static IEnumerable<RoadLink> QueryLinks(BoundingBox box, QueryMode mode)
        {
            return DataRepository.ReadLinks(box);
        }
    }
}
