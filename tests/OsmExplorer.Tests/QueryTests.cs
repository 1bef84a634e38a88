/*
 * Checks the two spatial lookups against the sample grid: the nearest-link lookup and the window
 * that lists that link's attributes, the box query around a node and inside one link, and the
 * DatabaseException raised when nothing is near or the database is unreachable.
 */
using System.Linq;
using System.Windows.Forms;
using OsmExplorer.Exceptions;
using OsmExplorer.Spatial;
using Xunit;

namespace OsmExplorer.Tests
{
    public class QueryTests
    {
        [Fact]
        public void QueryLinkFillsTheLinkQueryWindowWithTheNearestLink()
        {
            // Column 2.5 of row 0 lies midway along a motorway link, and At's default offset lifts
            // the point 0.0002 degrees north of it.
            RoadLink link = SpatialQuery.QueryLink(SampleNetwork.At(0, 2.5));

            using (var window = new LinkQuery(link))
            {
                var grid = (DataGridView)window.Controls[0];
                // The window's first control is a grid of name/value rows; keying each row by its
                // first cell lets the test read every value as text.
                var rows = grid.Rows.Cast<DataGridViewRow>().ToDictionary(r => (string)r.Cells[0].Value, r => (string)r.Cells[1].Value);
                Assert.Equal("1002", rows["LinkId"]);
                Assert.Equal("150", rows["WayId"]);
                Assert.Equal("65", rows["Speed MPH"]);
                // Length is parsed and compared to the nearest meter.
                Assert.Equal(426.0, double.Parse(rows["Length (m)"]), 0);
                Assert.Equal("I-99", rows["Name 1"]);
                Assert.Equal("Turnpike", rows["Name 2"]);
                Assert.Equal("Motorway", rows["Road Category"]);
                Assert.Equal("True", rows["Tollway"]);
                Assert.Equal("False", rows["Mopeds Permitted"]);
            }
        }

        [Fact]
        public void QueryLinksFindsEveryLinkReachingIntoTheBox()
        {
            // Around the crossing of Elm Street and 3rd Street, then inside one link's middle only.
            var atNode = SpatialQuery.QueryLinks(new BoundingBox(SampleNetwork.At(2, 2, 0), 0.001), QueryMode.Regular);
            // Offset 0 puts both box centers on the roads themselves; at column 2.5 a 0.001-degree
            // half-size reaches no node, since nodes are 0.005 degrees apart.
            var inMiddle = SpatialQuery.QueryLinks(new BoundingBox(SampleNetwork.At(2, 2.5, 0), 0.001), QueryMode.Regular);

            // Four links meet at the crossing, two per street, and the ids are sorted because the
            // query's order is not relied on.
            Assert.Equal(new long[] { 1021, 1022, 2021, 2022 }, atNode.Select(l => l.LinkId).OrderBy(id => id));
            Assert.Equal(new long[] { 1022 }, inMiddle.Select(l => l.LinkId));
        }

        [Fact]
        public void QueryLinkThrowsDatabaseExceptionWhereNoLinkIsNearOrTheDatabaseFails()
        {
            // Column 20 is far east of the grid, so no link falls inside QueryLink's 0.005-degree
            // search box.
            Assert.Throws<DatabaseException>(() => SpatialQuery.QueryLink(SampleNetwork.At(0, 20)));
            // The same lookup that succeeds above must fail once the connection is refused, and
            // that failure must surface as DatabaseException.
            SampleNetwork.WithDatabaseDown(() =>
                Assert.Throws<DatabaseException>(() => SpatialQuery.QueryLink(SampleNetwork.At(0, 2.5))));
        }
    }
}
