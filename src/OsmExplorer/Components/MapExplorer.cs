/*
 * Shows a pannable, zoomable Web Mercator map in a WinForms control. OnPaint projects m_Center
 * into world pixels at the current scale, draws the tiles that cover the control, then each item
 * of renderCollection, and last the highlighted stop. Dragging moves m_Center and the wheel
 * changes ZoomLevel; both go through OnViewChanged, which raises ViewChanged and repaints.
 * TileManager downloads tiles in the background and raises TileArrived, and RenderCollection
 * reacts to each insert, removal or clear; both queue a repaint with BeginInvoke. ToWorld,
 * FromWorld, ToScreen and ToLatLon all scale by WorldSize, so their results shift whenever
 * ZoomLevel changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using OsmExplorer.Data;
using OsmExplorer.Rendering;
using OsmExplorer.Routing;
using OsmExplorer.Spatial;

namespace OsmExplorer.Components
{
    public enum TileType
    {
        MapQuest,
        OpenStreetMap
    }

    public class ViewChangedEventArgs : EventArgs
    {
    }

    public class MouseMoveEventArgs : EventArgs
    {
        public MouseMoveEventArgs(LatLon coordinateLocation)
        {
            CoordinateLocation = coordinateLocation;
        }

        public LatLon CoordinateLocation { get; }
    }

    /// <summary>
    /// A slippy map in Web Mercator: 256-pixel tiles from its TileManager, then everything in
    /// renderCollection, then the highlighted stop. Dragging pans it and the wheel zooms it.
    /// </summary>
    public class MapExplorer : UserControl
    {
        private const int TileSize = 256;
        /// <summary>
        /// Tile zoom is capped here while the view goes on to a world 2^19.8 tiles wide, so at the
        /// deepest levels zoom-19 tiles are drawn enlarged.
        /// </summary>
        private const int MaxTileZoom = 19;

        /// <summary>
        /// The width of the whole world in pixels at each zoom level: tile zoom 0 to 19.8, in
        /// steps of 0.3.
        /// </summary>
        private static readonly double[] s_ZoomScales = Enumerable.Range(0, 67).Select(i => TileSize * Math.Pow(2, i * 0.3)).ToArray();
        /// <summary>
        /// Drawn three pixels outside a stop's own ring to mark HighlightedCoordinate.
        /// </summary>
        private static readonly Pen HighlightPen = new Pen(Color.Gold, 4);

        public RenderCollection renderCollection;

        private TileManager m_Manager;
        private int m_ZoomLevel;
        private LatLon m_Center;
        /// <summary>
        /// The point where the mouse went down, and the centre in world pixels at that moment; a
        /// drag recomputes the centre from these each time instead of adding up small moves.
        /// </summary>
        private Point m_DragStart;
        private (double X, double Y) m_DragCenter;

        public event EventHandler<ViewChangedEventArgs> ViewChanged;

        public event EventHandler<MouseMoveEventArgs> MouseMoved;

        public MapExplorer()
        {
            DoubleBuffered = true;
            renderCollection = new RenderCollection(this);
            Manager = new TileManager(TileType.MapQuest);
            // Reading WrappingBox queries the database on first use, so a missing connection
            // string or a failed query surfaces here as a DatabaseException.
            BoundingBox extent = DataRepository.WrappingBox;
            renderCollection.Add(extent);
            m_Center = extent.Center;
        }

        public IEnumerable<double> ZoomScales
        {
            get { return s_ZoomScales; }
        }

        /// <summary>
        /// Indexes ZoomScales, higher is closer; kept within its range.
        /// </summary>
        public int ZoomLevel
        {
            get { return m_ZoomLevel; }
            set
            {
                // Clamped to 0..66, so setting 70 stores 66; ViewChanged is raised even when the
                // stored value does not change, as when wheeling past either end.
                m_ZoomLevel = Math.Max(0, Math.Min(s_ZoomScales.Length - 1, value));
                OnViewChanged();
            }
        }

        /// <summary>
        /// The route stop under the cursor, drawn so that it stands out; null where none is.
        /// </summary>
        public RouteStop HighlightedCoordinate { get; set; }

        public TileManager Manager
        {
            get { return m_Manager; }
            set
            {
                if (m_Manager != null)
                    m_Manager.TileArrived -= OnTileArrived;
                m_Manager = value;
                m_Manager.TileArrived += OnTileArrived;
                Invalidate();
            }
        }

        private double WorldSize
        {
            get { return s_ZoomScales[m_ZoomLevel]; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The tile zoom nearest the view's scale: at level 4 the world is 256·2^1.2 ≈ 588 px
            // wide, log2(2^1.2) rounds to 1, so there are 2 tiles across, each stretched to about
            // 294 px.
            int tileZoom = Math.Max(0, Math.Min(MaxTileZoom, (int)Math.Round(Math.Log(WorldSize / TileSize, 2))));
            int tileCount = 1 << tileZoom;
            double tileSize = WorldSize / tileCount;
            (double X, double Y) center = ToWorld(m_Center);
            double left = center.X - Width / 2.0, top = center.Y - Height / 2.0;
            // Rows stop at the top and bottom edges of the map (0 to tileCount − 1), while columns
            // are not clamped, so the world repeats sideways.
            for (int y = Math.Max(0, (int)Math.Floor(top / tileSize)); y < tileCount && y * tileSize < top + Height; y++)
            {
                for (int x = (int)Math.Floor(left / tileSize); x * tileSize < left + Width; x++)
                {
                    // Wraps the column into range: with 4 tiles across, x = −1 gives ((−1 % 4) +
                    // 4) % 4 = 3.
                    Image tile = m_Manager.GetTile(tileZoom, ((x % tileCount) + tileCount) % tileCount, y);
                    // A null tile is still downloading or has failed, and leaves a gap; tiles are
                    // drawn one pixel larger than tileSize so that neighbours overlap where float
                    // positions round.
                    if (tile != null)
                        e.Graphics.DrawImage(tile, (float)(x * tileSize - left), (float)(y * tileSize - top), (float)tileSize + 1, (float)tileSize + 1);
                }
            }

            // Enumerates a copy, so a change to the collection during a Render call does not break
            // the loop; null entries are skipped.
            foreach (IRenderable renderable in renderCollection.ToArray())
                renderable?.Render(e.Graphics, ToScreen);
            HighlightedCoordinate?.Render(e.Graphics, ToScreen, HighlightPen, RouteStop.Radius + 3);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            m_DragStart = e.Location;
            m_DragCenter = ToWorld(m_Center);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                // The centre moves opposite to the mouse: dragging 10 px right shifts the centre
                // 10 world pixels left, so the map follows the cursor.
                m_Center = FromWorld(m_DragCenter.X - (e.X - m_DragStart.X), m_DragCenter.Y - (e.Y - m_DragStart.Y));
                OnViewChanged();
            }
            MouseMoved?.Invoke(this, new MouseMoveEventArgs(ToLatLon(e.Location)));

            // Hit test on a square reaching Radius + 2 = 8 px each way from a stop's screen point;
            // the first match in collection order wins, and only stops held directly in the
            // collection are tested.
            RouteStop under = renderCollection.OfType<RouteStop>().FirstOrDefault(stop =>
            {
                PointF p = ToScreen(stop.Location);
                return Math.Abs(p.X - e.X) <= RouteStop.Radius + 2 && Math.Abs(p.Y - e.Y) <= RouteStop.Radius + 2;
            });
            if (under != HighlightedCoordinate)
            {
                HighlightedCoordinate = under;
                Invalidate();
            }
        }

        /// <summary>
        /// Zooms one level per notch, then raises MouseWheel.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Math.Sign makes every wheel event one level, whatever its Delta, which is about
            // ×1.23 in scale (2^0.3); zooming keeps the centre fixed, not the point under the
            // cursor.
            ZoomLevel += Math.Sign(e.Delta);
            base.OnMouseWheel(e);
        }

        private void OnViewChanged()
        {
            ViewChanged?.Invoke(this, new ViewChangedEventArgs());
            Invalidate();
        }

        private void OnTileArrived(object sender, EventArgs e)
        {
            // BeginInvoke queues the repaint on the control's own thread, whichever thread raised
            // TileArrived; it cannot be called before the handle exists, so arrivals before that
            // are ignored.
            if (IsHandleCreated)
                BeginInvoke((Action)Invalidate);
        }

        private (double X, double Y) ToWorld(LatLon p)
        {
            double sinLat = Math.Sin(p.Latitude * Math.PI / 180);
            // Longitude maps linearly to x and latitude goes through the Mercator formula:
            // latitude 0°, longitude 0° gives (W/2, W/2), and longitude 90° gives x = 0.75·W.
            return ((p.Longitude + 180) / 360 * WorldSize, (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * WorldSize);
        }

        private LatLon FromWorld(double x, double y)
        {
            // Inverse of ToWorld; y = 0 gives atan(sinh π) ≈ 85.05°, the top edge of the map.
            double latitude = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / WorldSize))) * 180 / Math.PI;
            return new LatLon(latitude, x / WorldSize * 360 - 180);
        }

        private PointF ToScreen(LatLon p)
        {
            (double X, double Y) world = ToWorld(p), center = ToWorld(m_Center);
            return new PointF((float)(world.X - center.X + Width / 2.0), (float)(world.Y - center.Y + Height / 2.0));
        }

        private LatLon ToLatLon(Point p)
        {
            (double X, double Y) center = ToWorld(m_Center);
            return FromWorld(center.X + p.X - Width / 2.0, center.Y + p.Y - Height / 2.0);
        }

        /// <summary>
        /// What is drawn over the tiles; the map redraws itself whenever it changes.
        /// </summary>
        public class RenderCollection : Collection<IRenderable>
        {
            private readonly Control m_Owner;

            internal RenderCollection(Control owner)
            {
                m_Owner = owner;
            }

            protected override void InsertItem(int index, IRenderable item)
            {
                base.InsertItem(index, item);
                Redraw();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                Redraw();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                Redraw();
            }

            private void Redraw()
            {
                if (m_Owner.IsHandleCreated)
                    m_Owner.BeginInvoke((Action)m_Owner.Invalidate);
            }
        }

        /// <summary>
        /// Fetches the tiles of one source over HTTP from the address template in the program's
        /// settings ("MapQuestTileUrl" or "OpenStreetMapTileUrl", with {z}, {x} and {y}), keeps
        /// each once it has come, and tells when one arrives.
        /// </summary>
        public class TileManager
        {
            private readonly string m_UrlTemplate;
            /// <summary>
            /// Keyed by the full tile address; a null value means the download is pending or has
            /// failed.
            /// </summary>
            private readonly Dictionary<string, Image> m_Tiles = new Dictionary<string, Image>();

            public TileManager(TileType type)
            {
                m_UrlTemplate = ConfigurationManager.AppSettings[type + "TileUrl"];
            }

            internal event EventHandler TileArrived;

            /// <summary>
            /// The tile, or null while it is on its way or could not be had.
            /// </summary>
            internal Image GetTile(int zoom, int x, int y)
            {
                if (m_UrlTemplate == null)
                    return null;
                string url = m_UrlTemplate.Replace("{z}", zoom.ToString()).Replace("{x}", x.ToString()).Replace("{y}", y.ToString());
                lock (m_Tiles)
                {
                    Image tile;
                    if (m_Tiles.TryGetValue(url, out tile))
                        return tile;
                    // The null placeholder makes later calls return null at once instead of
                    // starting a second download; after a failed download it stays, so that tile
                    // is not requested again.
                    m_Tiles[url] = null;
                }

                var client = new WebClient();
                client.DownloadDataCompleted += (sender, e) =>
                {
                    client.Dispose();
                    // A failed download raises no event and leaves the placeholder in place.
                    if (e.Error != null)
                        return;
                    lock (m_Tiles)
                        m_Tiles[url] = Image.FromStream(new MemoryStream(e.Result));
                    TileArrived?.Invoke(this, EventArgs.Empty);
                };
                client.DownloadDataAsync(new Uri(url));
                return null;
            }
        }
    }
}
