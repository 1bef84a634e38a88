/*
 * Drives the map control through a subclass that raises its protected mouse handlers directly. The
 * tests then check zoom clamping and event order, the coordinate reported under the cursor,
 * panning by drag, highlighting of a stop near the cursor, and tile loading. A fixed size and zoom
 * level give each test known pixel-to-degree arithmetic. The tile test uses the tile manager on
 * its own and waits on its arrival event before it reads the image.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using OsmExplorer.Components;
using OsmExplorer.Data;
using OsmExplorer.Routing;
using OsmExplorer.Spatial;
using Xunit;

namespace OsmExplorer.Tests
{
    public class MapExplorerTests
    {
        /// <summary>
        /// Hands the mouse to the explorer the way Windows Forms does.
        /// </summary>
        private class Explorer : MapExplorer
        {
            /// <summary>
            /// A 400 by 300 control puts its middle at pixel (200, 150), and zoom level 45 sets the
            /// scale the cursor test computes with.
            /// </summary>
            public Explorer()
            {
                Size = new Size(400, 300);
                ZoomLevel = 45;
            }

            public void Wheel(int delta)
            {
                // MouseEventArgs takes button, clicks, x, y and wheel delta in that order; 120 is
                // one wheel notch.
                OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
            }

            public void Hover(MouseButtons button, int x, int y)
            {
                OnMouseMove(new MouseEventArgs(button, 0, x, y, 0));
            }

            public void Press(int x, int y)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }
        }

        [Fact]
        public void ZoomStaysWithinTheScalesAndTheWheelZoomsBeforeMouseWheelIsRaised()
        {
            using (var map = new Explorer())
            {
                int changes = 0, levelSeenByWheel = -1;
                map.ViewChanged += (s, e) => changes++;
                map.MouseWheel += (s, e) => levelSeenByWheel = map.ZoomLevel;

                // One notch raises the level from 45 to 46, and the MouseWheel handler already
                // sees 46, so the zoom is applied before the base event is raised; exactly one
                // ViewChanged fires.
                map.Wheel(120);
                Assert.Equal(46, levelSeenByWheel);
                Assert.Equal(1, changes);
                // Levels outside the range are clamped to 0 through 66, one less than the 67
                // scales.
                map.ZoomLevel = 67;
                Assert.Equal(66, map.ZoomLevel);
                map.ZoomLevel = -1;
                Assert.Equal(0, map.ZoomLevel);
                Assert.Equal(67, map.ZoomScales.Count());
            }
        }

        [Fact]
        public void MouseMovedTellsTheLatLonUnderTheCursorAndDraggingPans()
        {
            using (var map = new Explorer())
            {
                LatLon cursor = default(LatLon);
                map.MouseMoved += (s, e) => cursor = e.CoordinateLocation;
                LatLon center = DataRepository.WrappingBox.Center;

                // The control's middle pixel shows the wrapping box's center, matched to four
                // decimals.
                map.Hover(MouseButtons.None, 200, 150);
                Assert.Equal(center.Latitude, cursor.Latitude, 4);
                Assert.Equal(center.Longitude, cursor.Longitude, 4);
                map.Hover(MouseButtons.None, 264, 150);
                LatLon grabbed = cursor;
                // Moving 64 pixels right of center moves east by 360 × 64 / scale degrees, so each
                // scale counts pixels per 360 degrees of longitude at its level.
                Assert.Equal(center.Longitude + 360.0 * 64 / map.ZoomScales.ElementAt(45), grabbed.Longitude, 6);

                // The point grabbed stays under the cursor as it drags the map.
                map.Press(264, 150);
                // The left button in the move event is what makes it a drag; pressing at x 264 and
                // moving to x 200 must shift the view by exactly those 64 pixels.
                map.Hover(MouseButtons.Left, 200, 150);
                Assert.Equal(grabbed.Longitude, cursor.Longitude, 6);
            }
        }

        [Fact]
        public void TheStopUnderTheCursorIsHighlighted()
        {
            using (var map = new Explorer())
            {
                var stop = new RouteStop(DataRepository.WrappingBox.Center);
                // The stop is added straight to the control's render collection, so hovering alone
                // decides the highlight.
                map.renderCollection.Add(stop);

                // Three pixels right and two down from the stop's pixel still counts as over it,
                // while 20 pixels right does not, so the hit area lies between those distances.
                map.Hover(MouseButtons.None, 203, 152);
                Assert.Same(stop, map.HighlightedCoordinate);
                map.Hover(MouseButtons.None, 220, 150);
                Assert.Null(map.HighlightedCoordinate);
            }
        }

        [Fact]
        public void TilesComeFromTheStandInForEachSource()
        {
            // Each tile source is paired with the colour its tiles must show at their center.
            foreach (var source in new[] { new { Type = TileType.OpenStreetMap, Colour = Color.FromArgb(242, 239, 233) }, new { Type = TileType.MapQuest, Colour = Color.FromArgb(222, 234, 246) } })
            {
                var manager = new MapExplorer.TileManager(source.Type);
                var arrived = new ManualResetEventSlim();
                manager.TileArrived += (s, e) => arrived.Set();

                // The first request returns null and starts a fetch; after TileArrived signals,
                // the same request returns the bitmap.
                Assert.Null(manager.GetTile(3, 2, 1));
                // The five-second limit makes a fetch that never completes fail the test instead
                // of hanging it.
                Assert.True(arrived.Wait(5000));
                var tile = (Bitmap)manager.GetTile(3, 2, 1);
                Assert.Equal(256, tile.Width);
                // Colours are compared as ARGB integers at the tile's center pixel.
                Assert.Equal(source.Colour.ToArgb(), tile.GetPixel(128, 128).ToArgb());
            }
        }
    }
}
