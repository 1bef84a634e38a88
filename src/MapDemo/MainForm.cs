/*
 * Hosts a map view with zoom controls, a tile-source choice and routing options, and turns
 * right-clicks on the map into stop edits, link and box queries and route calculations. Menu
 * actions read the map coordinate last reported by mouse movement. They push stops into one
 * RoutingEngine and also keep them in a local list and in the map's render collection, so each
 * stop change has to touch all three. Route requests go through a BackgroundWorker: a menu handler
 * passes the vehicle type, DoWork applies options on the UI thread and calculates, and the
 * completion handler draws the result and opens the instruction window. The zoom slider and the
 * map's ZoomLevel are kept in step by a linear mapping in both directions.
 */
namespace MapDemo
{
    using OsmExplorer;
    using OsmExplorer.Components;
    using OsmExplorer.Data;
    using OsmExplorer.Exceptions;
    using OsmExplorer.Rendering;
    using OsmExplorer.Routing;
    using OsmExplorer.Spatial;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Main window; owns the routing engine, the stop bookkeeping and every object it adds to the
    /// map's render collection.
    /// </summary>
    public class MainForm : Form
    {
        #region Designer-Generated Code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out two panes. The fixed left pane holds the zoom slider and buttons, the routing
        /// options and the tile choice; the right pane holds the map and the message label. Control
        /// events are wired here, while map events and the tile handlers are wired later in
        /// MainFormLoad.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtCenterPoint = new System.Windows.Forms.TextBox();
            this.rbOSM = new System.Windows.Forms.RadioButton();
            this.rbMapQuest = new System.Windows.Forms.RadioButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.btnZoomIn = new System.Windows.Forms.Button();
            this.btnZoomOut = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lbStrategy = new System.Windows.Forms.Label();
            this.rbShortest = new System.Windows.Forms.RadioButton();
            this.rbFastest = new System.Windows.Forms.RadioButton();
            this.cbTollway = new System.Windows.Forms.CheckBox();
            this.cbUturn = new System.Windows.Forms.CheckBox();
            this.lblRouting = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.MessageLbl = new System.Windows.Forms.Label();
            this.mapExplorer = new OsmExplorer.Components.MapExplorer();
            this.RouteWorker = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtCenterPoint
            // 
            this.txtCenterPoint.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.txtCenterPoint.Enabled = false;
            this.txtCenterPoint.Location = new System.Drawing.Point(3, 54);
            this.txtCenterPoint.Name = "txtCenterPoint";
            this.txtCenterPoint.ReadOnly = true;
            this.txtCenterPoint.Size = new System.Drawing.Size(187, 20);
            this.txtCenterPoint.TabIndex = 1;
            // 
            // rbOSM
            // 
            this.rbOSM.AutoSize = true;
            this.rbOSM.Location = new System.Drawing.Point(12, 8);
            this.rbOSM.Name = "rbOSM";
            this.rbOSM.Size = new System.Drawing.Size(96, 17);
            this.rbOSM.TabIndex = 7;
            this.rbOSM.TabStop = true;
            this.rbOSM.Text = "Use OSM Tiles";
            this.rbOSM.UseVisualStyleBackColor = true;
            // 
            // rbMapQuest
            // 
            this.rbMapQuest.AutoSize = true;
            this.rbMapQuest.Location = new System.Drawing.Point(12, 31);
            this.rbMapQuest.Name = "rbMapQuest";
            this.rbMapQuest.Size = new System.Drawing.Size(121, 17);
            this.rbMapQuest.TabIndex = 6;
            this.rbMapQuest.TabStop = true;
            this.rbMapQuest.Text = "Use MapQuest Tiles";
            this.rbMapQuest.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.trackBar1);
            this.splitContainer1.Panel1.Controls.Add(this.btnZoomIn);
            this.splitContainer1.Panel1.Controls.Add(this.btnZoomOut);
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.MessageLbl);
            this.splitContainer1.Panel2.Controls.Add(this.mapExplorer);
            this.splitContainer1.Size = new System.Drawing.Size(979, 694);
            this.splitContainer1.SplitterDistance = 197;
            this.splitContainer1.TabIndex = 7;
            // 
            // trackBar1
            // 
            this.trackBar1.LargeChange = 1;
            this.trackBar1.Location = new System.Drawing.Point(150, 35);
            this.trackBar1.Maximum = 0;
            this.trackBar1.Minimum = -20;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBar1.Size = new System.Drawing.Size(45, 364);
            this.trackBar1.TabIndex = 3;
            this.trackBar1.Value = -5;
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.Location = new System.Drawing.Point(150, 400);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Size = new System.Drawing.Size(33, 23);
            this.btnZoomIn.TabIndex = 4;
            this.btnZoomIn.Text = "+";
            this.btnZoomIn.UseVisualStyleBackColor = true;
            this.btnZoomIn.Click += new System.EventHandler(this.btnZoomIn_Click);
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.Location = new System.Drawing.Point(150, 12);
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Size = new System.Drawing.Size(33, 23);
            this.btnZoomOut.TabIndex = 5;
            this.btnZoomOut.Text = "-";
            this.btnZoomOut.UseVisualStyleBackColor = true;
            this.btnZoomOut.Click += new System.EventHandler(this.btnZoomOut_Click);
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.lbStrategy);
            this.panel2.Controls.Add(this.rbShortest);
            this.panel2.Controls.Add(this.rbFastest);
            this.panel2.Controls.Add(this.cbTollway);
            this.panel2.Controls.Add(this.cbUturn);
            this.panel2.Controls.Add(this.lblRouting);
            this.panel2.Location = new System.Drawing.Point(3, 446);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(194, 159);
            this.panel2.TabIndex = 1;
            // 
            // lbStrategy
            // 
            this.lbStrategy.AutoSize = true;
            this.lbStrategy.Location = new System.Drawing.Point(4, 69);
            this.lbStrategy.Name = "lbStrategy";
            this.lbStrategy.Size = new System.Drawing.Size(86, 13);
            this.lbStrategy.TabIndex = 5;
            this.lbStrategy.Text = "Routing Strategy";
            // 
            // rbShortest
            // 
            this.rbShortest.AutoSize = true;
            this.rbShortest.Location = new System.Drawing.Point(72, 87);
            this.rbShortest.Name = "rbShortest";
            this.rbShortest.Size = new System.Drawing.Size(64, 17);
            this.rbShortest.TabIndex = 4;
            this.rbShortest.TabStop = true;
            this.rbShortest.Text = "Shortest";
            this.rbShortest.UseVisualStyleBackColor = true;
            this.rbShortest.CheckedChanged += new System.EventHandler(this.rbShortest_CheckedChanged);
            // 
            // rbFastest
            // 
            this.rbFastest.AutoSize = true;
            this.rbFastest.Location = new System.Drawing.Point(7, 87);
            this.rbFastest.Name = "rbFastest";
            this.rbFastest.Size = new System.Drawing.Size(59, 17);
            this.rbFastest.TabIndex = 3;
            this.rbFastest.TabStop = true;
            this.rbFastest.Text = "Fastest";
            this.rbFastest.UseVisualStyleBackColor = true;
            this.rbFastest.CheckedChanged += new System.EventHandler(this.rbFastest_CheckedChanged);
            // 
            // cbTollway
            // 
            this.cbTollway.AutoSize = true;
            this.cbTollway.Location = new System.Drawing.Point(7, 44);
            this.cbTollway.Name = "cbTollway";
            this.cbTollway.Size = new System.Drawing.Size(97, 17);
            this.cbTollway.TabIndex = 2;
            this.cbTollway.Text = "Avoid Tollways";
            this.cbTollway.UseVisualStyleBackColor = true;
            this.cbTollway.CheckedChanged += new System.EventHandler(this.cbTollway_CheckedChanged);
            // 
            // cbUturn
            // 
            this.cbUturn.AutoSize = true;
            this.cbUturn.Location = new System.Drawing.Point(7, 21);
            this.cbUturn.Name = "cbUturn";
            this.cbUturn.Size = new System.Drawing.Size(90, 17);
            this.cbUturn.TabIndex = 1;
            this.cbUturn.Text = "Avoid U-turns";
            this.cbUturn.UseVisualStyleBackColor = true;
            this.cbUturn.CheckedChanged += new System.EventHandler(this.cbUturn_CheckedChanged);
            // 
            // lblRouting
            // 
            this.lblRouting.AutoSize = true;
            this.lblRouting.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRouting.Location = new System.Drawing.Point(4, 4);
            this.lblRouting.Name = "lblRouting";
            this.lblRouting.Size = new System.Drawing.Size(98, 13);
            this.lblRouting.TabIndex = 0;
            this.lblRouting.Text = "Routing Options";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.rbOSM);
            this.panel1.Controls.Add(this.txtCenterPoint);
            this.panel1.Controls.Add(this.rbMapQuest);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 611);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(197, 83);
            this.panel1.TabIndex = 0;
            // 
            // MessageLbl
            // 
            this.MessageLbl.AutoSize = true;
            this.MessageLbl.Location = new System.Drawing.Point(4, 4);
            this.MessageLbl.Name = "MessageLbl";
            this.MessageLbl.Size = new System.Drawing.Size(35, 13);
            this.MessageLbl.TabIndex = 1;
            this.MessageLbl.Text = "label1";
            // 
            // mapExplorer
            // 
            this.mapExplorer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mapExplorer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.mapExplorer.HighlightedCoordinate = null;
            this.mapExplorer.Location = new System.Drawing.Point(0, 0);
            this.mapExplorer.Name = "mapExplorer";
            this.mapExplorer.Size = new System.Drawing.Size(778, 694);
            this.mapExplorer.TabIndex = 0;
            this.mapExplorer.ZoomLevel = 25;
            // 
            // RouteWorker
            // 
            this.RouteWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.RouteWorker_DoWork);
            this.RouteWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.RouteWorker_RunWorkerCompleted);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(979, 694);
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(987, 728);
            this.Name = "MainForm";
            this.Text = "OSM Explorer";
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        private TextBox txtCenterPoint;
        private MapExplorer mapExplorer;
        private SplitContainer splitContainer1;
        private RadioButton rbOSM;
        private RadioButton rbMapQuest;
        private Panel panel1;
        private Panel panel2;
        private CheckBox cbTollway;
        private CheckBox cbUturn;
        private Label lblRouting;
        private TrackBar trackBar1;
        private Button btnZoomIn;
        private Button btnZoomOut;
        private Label lbStrategy;
        private RadioButton rbShortest;
        private RadioButton rbFastest;
        private Label MessageLbl;
        private BackgroundWorker RouteWorker;
        #endregion

        // query-related items
        private LinkQuery linkQuery;
        /// <summary>
        /// Link drawn by the last Query Link, kept so the next query can remove it from the render
        /// collection first.
        /// </summary>
        private RoadLink m_QueriedLink;
        /// <summary>
        /// Links drawn by the last box query; removed together with m_Box before a new box is
        /// queried.
        /// </summary>
        private List<RoadLink> m_BoxLinks;
        private BoundingBox m_Box;

        private RouteResultsWindow ResultWindow; // if the user wants to display the "turn-by-turn" instructions
        /// <summary>
        /// Last single-route result; removed from the map before each new calculation and by Clear
        /// RouteStops.
        /// </summary>
        private RouteResult m_Results;
        private RouteResultMatrix m_ResultMatrix;
        /// <summary>
        /// Mirrors the stops handed to m_RouteEngine, so they can be taken off the map when the
        /// stops are cleared.
        /// </summary>
        private List<RouteStop> m_RouteStops;
        /// <summary>
        /// Current start and end stops; each Set action replaces the previous one in the engine,
        /// the list and the map, so at most one of each is present.
        /// </summary>
        private RouteStop m_Start;
        private RouteStop m_End;

        /// <summary>
        /// Updated on each MouseMoved, so the menu actions use the last map position the pointer
        /// reported before the menu opened.
        /// </summary>
        private LatLon m_CursorPosition; // stores the geodata coordinates of the last right-click
        /// <summary>
        /// Rebuilt on every right-click, because its items depend on whether a stop is highlighted.
        /// </summary>
        private ContextMenu m_menu;
        private RoutingEngine m_RouteEngine;

        private string m_RouteMessage; // stores the routing options info message

        /// <summary>
        /// The engine is created before InitializeComponent and before rbFastest is checked. That
        /// check raises rbFastest_CheckedChanged, which writes m_RouteEngine.Strategy and needs the
        /// engine to exist already.
        /// </summary>
        public MainForm()
        {
            m_RouteEngine = new RoutingEngine();
            m_RouteStops = new List<RouteStop>();
            m_BoxLinks = new List<RoadLink>();
            InitializeComponent();
            rbFastest.Checked = true;
        }

        private void MainFormLoad(object sender, EventArgs e) // all event handler assignments
        {
            // Maps ZoomLevel to the slider range -20..0 as value = zoom * 20/67 - 20; with the
            // designer's zoom of 25 this is 25 * 0.2985 - 20 = -12.54, which truncates to -12.
            // TrackBar rejects values outside its range, so the result has to stay within -20..0.
            trackBar1.Value = (int)(mapExplorer.ZoomLevel * (-trackBar1.Minimum / (decimal)67) + trackBar1.Minimum);

            // The tile handlers are attached only afterwards, so this check raises no handler and
            // sets no tile manager at this point.
            rbMapQuest.Checked = true;
            mapExplorer.ViewChanged += MainForm_MapViewChanged;
            mapExplorer.MouseMoved += MainForm_MouseMoved;
            mapExplorer.MouseWheel += MainForm_MouseWheel;
            mapExplorer.MouseClick += MainForm_MouseClick;
            // Same mapping again, this time scaled by the number of zoom scales the map reports,
            // which replaces the value set above.
            trackBar1.Value = (int)(mapExplorer.ZoomLevel * (-trackBar1.Minimum / (decimal)mapExplorer.ZoomScales.Count()) + trackBar1.Minimum);
            this.MouseWheel += MainForm_MouseWheel;
            rbOSM.CheckedChanged += rbMapQuest_CheckedChanged;
            rbMapQuest.CheckedChanged += rbMapQuest_CheckedChanged;
            MessageLbl.Visible = false;
        }

        /// <summary>
        /// Any pan or zoom reported by the map only needs a repaint.
        /// </summary>
        private void MainForm_MapViewChanged(object sender, ViewChangedEventArgs e)
        {
            mapExplorer.Invalidate();
        }

        private void MainForm_MouseMoved(object sender, MouseMoveEventArgs e)
        {
            m_CursorPosition = e.CoordinateLocation;
            txtCenterPoint.Text = m_CursorPosition.ToString();
        }

        /// <summary>
        /// A highlighted stop gets a menu with only Delete; otherwise the full menu for setting
        /// stops, queries, routing and clearing is built.
        /// </summary>
        private void MainForm_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                m_menu = new ContextMenu();

                if (mapExplorer.HighlightedCoordinate != null)
                {
                    MenuItem deleteStop = new MenuItem("Delete RouteStop");
                    deleteStop.Click += DeleteRouteStop_Click;
                    m_menu.MenuItems.Add(deleteStop);
                }
                else
                {
                    MenuItem setStart = new MenuItem("Set Route Start");
                    setStart.Click += SetStart_Click;
                    m_menu.MenuItems.Add(setStart);

                    MenuItem setEnd = new MenuItem("Set Route End");
                    setEnd.Click += SetEnd_Click;
                    m_menu.MenuItems.Add(setEnd);

                    MenuItem addStop = new MenuItem("Add Route Stop");
                    addStop.Click += new EventHandler(AddStop_Click);
                    m_menu.MenuItems.Add(addStop);

                    MenuItem clearStops = new MenuItem("Clear RouteStops");
                    clearStops.Click += ClearStops_Click;
                    m_menu.MenuItems.Add(clearStops);

                    MenuItem link = new MenuItem("Query Link");
                    link.Click += QueryLink_Click;
                    m_menu.MenuItems.Add(link);

                    MenuItem box = new MenuItem("Query Bounding Box");
                    box.Click += QueryBox_Click;
                    m_menu.MenuItems.Add(box);

                    MenuItem route = new MenuItem("Calculate Route");
                    // The vehicle entries hang under this item as a submenu; it has no click
                    // handler of its own.
                    m_menu.MenuItems.Add(route);
                    route.MdiList = true;

                    MenuItem auto = new MenuItem("Auto");
                    auto.Click += RouteAuto_Click;
                    route.MenuItems.Add(auto);

                    MenuItem scooter = new MenuItem("Scooter/Moped (less than 50cc)");
                    scooter.Click += RouteScooter_Click;
                    route.MenuItems.Add(scooter);

                    MenuItem truck1 = new MenuItem("Delivery Truck");
                    truck1.Click += RouteTruck1_Click;
                    route.MenuItems.Add(truck1);

                    MenuItem truck2 = new MenuItem("Semi-truck");
                    truck2.Click += RouteTruck2_Click;
                    route.MenuItems.Add(truck2);

                    MenuItem hazmat = new MenuItem("Hazmat");
                    hazmat.Click += RouteHazmat_Click;
                    route.MenuItems.Add(hazmat);

                    MenuItem clearCollection = new MenuItem("Clear Renderings");
                    clearCollection.Click += new EventHandler(ClearRenderCollection_Click);
                    m_menu.MenuItems.Add(clearCollection);
                }

                // e.Location is relative to the map control, but the menu is shown relative to the
                // form, so the point goes through screen coordinates.
                Point screenP = mapExplorer.PointToScreen(e.Location);
                Point clientP = this.PointToClient(screenP);
                m_menu.Show(this, clientP); //displays the context menu
            }
        }

        /// <summary>
        /// Attached to both the map's and the form's wheel events; it only resyncs the slider from
        /// whatever ZoomLevel now is and repaints.
        /// </summary>
        private void MainForm_MouseWheel(object sender, MouseEventArgs e)
        {
            trackBar1.Value = (int)(mapExplorer.ZoomLevel * (-trackBar1.Minimum / (decimal)mapExplorer.ZoomScales.Count()) + trackBar1.Minimum);
            trackBar1.Invalidate();
            mapExplorer.Invalidate();
        }

        #region Form Controls to change the view

        private void btnZoomIn_Click(object sender, EventArgs e)
        {
            // Steps the zoom by one, then maps it back onto the slider; the mapped value must stay
            // within the slider's -20..0 range.
            mapExplorer.ZoomLevel++;
            trackBar1.Value = (int)(mapExplorer.ZoomLevel * (-trackBar1.Minimum / (decimal)mapExplorer.ZoomScales.Count()) + trackBar1.Minimum);
            trackBar1.Invalidate();
            mapExplorer.Invalidate();
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            mapExplorer.ZoomLevel--;
            trackBar1.Value = (int)(mapExplorer.ZoomLevel * (-trackBar1.Minimum / (decimal)mapExplorer.ZoomScales.Count()) + trackBar1.Minimum);
            trackBar1.Invalidate();
            mapExplorer.Invalidate();
        }

        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            // Inverse of the slider mapping: zoom = 67/20 * (value + 20). For example, a value of
            // -12 gives 3.35 * 8 = 26.8, which truncates to 26, so a round trip through the slider
            // can shift the zoom by one.
            mapExplorer.ZoomLevel = (int)(67 / ((decimal)(-trackBar1.Minimum)) * (trackBar1.Value - trackBar1.Minimum));
            mapExplorer.Invalidate();
        }

        /// <summary>
        /// Shared by both tile buttons. It reads both buttons' state rather than the sender, so it
        /// gives the same result whichever button raised it, even though a switch raises
        /// CheckedChanged on both.
        /// </summary>
        private void rbMapQuest_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMapQuest.Checked)
                mapExplorer.Manager = new MapExplorer.TileManager(TileType.MapQuest);
            if (rbOSM.Checked)
                mapExplorer.Manager = new MapExplorer.TileManager(TileType.OpenStreetMap);
            mapExplorer.Invalidate();
        }

        /// <summary>
        /// This handler and rbShortest_CheckedChanged are identical and read both buttons, so
        /// either event leaves Strategy matching the checked button.
        /// </summary>
        private void rbFastest_CheckedChanged(object sender, EventArgs e)
        {
            if (rbFastest.Checked)
            {
                m_RouteEngine.Strategy = RoutingStrategy.Fastest;
            }
            else if (rbShortest.Checked)
            {
                m_RouteEngine.Strategy = RoutingStrategy.Shortest;
            }
        }

        private void rbShortest_CheckedChanged(object sender, EventArgs e)
        {
            if (rbFastest.Checked)
            {
                m_RouteEngine.Strategy = RoutingStrategy.Fastest;
            }
            else if (rbShortest.Checked)
            {
                m_RouteEngine.Strategy = RoutingStrategy.Shortest;
            }
        }

        /// <summary>
        /// Both checkbox handlers copy both options, so the engine always holds the current pair;
        /// DoWork may still override AvoidUTurns for a given vehicle.
        /// </summary>
        private void cbUturn_CheckedChanged(object sender, EventArgs e)
        {
            m_RouteEngine.AvoidUTurns = cbUturn.Checked;
            m_RouteEngine.AvoidTollRoads = cbTollway.Checked;
        }

        private void cbTollway_CheckedChanged(object sender, EventArgs e)
        {
            m_RouteEngine.AvoidUTurns = cbUturn.Checked;
            m_RouteEngine.AvoidTollRoads = cbTollway.Checked;
        }
        #endregion

        #region Context Menu Item Clicks

        // queries a link near the position on which the user right-clicked
        private void QueryLink_Click(object sender, EventArgs e)
        {
            // dispose the window
            if (linkQuery != null)
            {
                // The previous result window is closed before a new one is opened for the new
                // link.
                linkQuery.Dispose();
                linkQuery.Visible = false;
            }

            // remove the last queried link
            mapExplorer.renderCollection.Remove(m_QueriedLink);
            // If the query throws, the old link has already been removed and stays off the map,
            // while m_QueriedLink still refers to it.
            try
            {
                // query and rerender the link
                m_QueriedLink = SpatialQuery.QueryLink(m_CursorPosition);
                mapExplorer.renderCollection.Add(m_QueriedLink);

                linkQuery = new LinkQuery(m_QueriedLink);
                linkQuery.Visible = true;
                this.Invalidate();
            }
            catch (DatabaseException db)
            {
                MessageBox.Show(db.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        // queries all links within some range of the position on which the user right-clicked
        private void QueryBox_Click(object sender, EventArgs e)
        {
            // Previous box results are taken off the map before the new box replaces them.
            if (m_BoxLinks != null)
            {
                foreach (RoadLink R in m_BoxLinks) mapExplorer.renderCollection.Remove(R);
                mapExplorer.renderCollection.Remove(m_Box);
            }

            // create bounding box around the position
            m_Box = new BoundingBox(m_CursorPosition, 0.01);
            try
            {
                // find the links within the box in the database
                m_BoxLinks = SpatialQuery.QueryLinks(m_Box, QueryMode.Regular).ToList();
                
                // update display
                foreach (RoadLink R in m_BoxLinks) mapExplorer.renderCollection.Add(R);
            }
            catch (DatabaseException db)
            {
                MessageBox.Show(db.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs even when the query fails, so the box outline is drawn without links and
                // the failure is visible on the map.
                mapExplorer.renderCollection.Add(m_Box);
                this.Invalidate();
            }            
        }

        // adds a requested stop
        private void AddStop_Click(object sender, EventArgs e)
        {
            RouteStop RouteStop = new RouteStop(m_CursorPosition);
            // Passed by ref, so the engine can replace the instance; the list and map receive
            // whatever the variable holds afterwards.
            m_RouteEngine.AddStop(ref RouteStop);
            m_RouteStops.Add(RouteStop);
            mapExplorer.renderCollection.Add(RouteStop);
        }

        // assigns a RouteStop as the "start"
        private void SetStart_Click(object sender, EventArgs e)
        {
            // Removes the old start from the list, the engine and the map before a new one is set,
            // keeping exactly one start.
            if (m_Start != null)
            {
                m_RouteStops.Remove(m_Start);
                m_RouteEngine.DeleteStop(m_Start);
                mapExplorer.renderCollection.Remove(m_Start);
            }

            RouteStop RouteStop = new RouteStop(m_CursorPosition);
            m_RouteEngine.SetStart(ref RouteStop);
            m_Start = RouteStop;
            m_RouteStops.Add(RouteStop);
            // Start stops are drawn in green and end stops in red; plain stops keep their default
            // pen.
            RouteStop.RenderPen = new Pen(Color.Green, 2);

            mapExplorer.renderCollection.Add(RouteStop);
        }

        // assigns a RouteStop as the "end"
        private void SetEnd_Click(object sender, EventArgs e)
        {
            if (m_End != null)
            {
                m_RouteStops.Remove(m_End);
                m_RouteEngine.DeleteStop(m_End);
                mapExplorer.renderCollection.Remove(m_End);
            }

            RouteStop RouteStop = new RouteStop(m_CursorPosition);
            m_RouteEngine.SetEnd(ref RouteStop);
            m_End = RouteStop;
            m_RouteStops.Add(RouteStop);
            RouteStop.RenderPen = new Pen(Color.Red, 2);
            mapExplorer.renderCollection.Add(RouteStop);
        }

        // deletes one RouteStop from the routeEngine and the mapexplorer renderCollection
        private void DeleteRouteStop_Click(object sender, EventArgs e)
        {
            if (mapExplorer.HighlightedCoordinate != null)
            {
                // The highlighted stop is removed from the engine, the map and the local list,
                // then the highlight is cleared so the next right-click shows the full menu.
                m_RouteEngine.DeleteStop(mapExplorer.HighlightedCoordinate);
                mapExplorer.renderCollection.Remove(mapExplorer.HighlightedCoordinate);
                m_RouteStops.Remove(mapExplorer.HighlightedCoordinate);
                mapExplorer.HighlightedCoordinate = null;
            }
        }

        // clears the routeengine RouteStops and lastRoute and the mapexplorer renderCollection of these objects
        private void ClearStops_Click(object sender, EventArgs e)
        {
            // Only stops tracked in m_RouteStops are removed from the map. The single route is
            // removed as well, because it was built from the stops being cleared.
            foreach (RouteStop RouteStop in m_RouteStops)
            {
                mapExplorer.renderCollection.Remove(RouteStop);
            }
            mapExplorer.renderCollection.Remove(m_Results);
            m_RouteEngine.ClearStops();
            m_RouteStops.Clear();
        }

        private void ClearRenderCollection_Click(object sender, EventArgs e)
        {
            if (ResultWindow != null)
            {
                ResultWindow.Dispose();
                ResultWindow.Visible = false;
                ResultWindow = null;
            }

            if (linkQuery != null)
            {
                linkQuery.Dispose();
                linkQuery.Visible = false;
                linkQuery = null;
            }
            MessageLbl.Visible = false;
            // Empties the whole render collection, then re-adds the data's wrapping box, which is
            // the one item kept after a clear.
            mapExplorer.renderCollection.Clear();
            mapExplorer.renderCollection.Add(DataRepository.WrappingBox);
            m_RouteEngine.ClearStops();
            this.Invalidate();
        }

        private void RouteAuto_Click(object sender, EventArgs e)
        {
            MessageLbl.Visible = false;
            if (ResultWindow != null)
            {
                ResultWindow.Dispose();
                ResultWindow.Visible = false;
            }

            // RunWorkerAsync throws while a calculation is still running, so clicks during one are
            // ignored apart from the window and message being hidden. Every vehicle handler passes
            // false as the matrix flag, so these requests take the single-route path.
            if (!RouteWorker.IsBusy)
            {
                RouteWorker.RunWorkerAsync(new object[2] { VehicleType.Auto, false });
                // Set after the worker starts, yet in time: the completion handler that reads it
                // runs on this UI thread, so it cannot run before this handler returns.
                m_RouteMessage = "Auto is the least-restricted mode. Fastest \r routes will favor freeways and major roads. \rShortest routes will generally be unrestricted but will \rstill favor major roads over minor ones.";
            }
        }

        private void RouteTruck1_Click(object sender, EventArgs e)
        {
            MessageLbl.Visible = false;
            if (ResultWindow != null)
            {
                ResultWindow.Dispose();
                ResultWindow.Visible = false;
            }

            if (!RouteWorker.IsBusy)
            {
                // Same flow as RouteAuto_Click, differing only in the vehicle type and the
                // explanatory message.
                RouteWorker.RunWorkerAsync(new object[2] { VehicleType.Delivery, false });
                m_RouteMessage = "Delivery truck routes will avoid areas where \rdelivery trucks are specifically prohibited.";
            }
        }

        private void RouteTruck2_Click(object sender, EventArgs e)
        {
            MessageLbl.Visible = false;
            if (ResultWindow != null)
            {
                ResultWindow.Dispose();
                ResultWindow.Visible = false;
            }

            if (!RouteWorker.IsBusy)
            {
                // For this type DoWork also forces AvoidUTurns on, whatever the checkbox says.
                RouteWorker.RunWorkerAsync(new object[2] { VehicleType.Truck, false });
                m_RouteMessage = "Tractor-trailer/semi-truck routes will avoid areas where \r trucks are specifically prohibited as well as avoid making u-turns \rwherever possible. ";
            }
        }

        private void RouteHazmat_Click(object sender, EventArgs e)
        {
            MessageLbl.Visible = false;
            if (ResultWindow != null)
            {
                ResultWindow.Dispose();
                ResultWindow.Visible = false;
            }

            if (!RouteWorker.IsBusy)
            {
                // Same flow as RouteAuto_Click, differing only in the vehicle type and the
                // explanatory message.
                RouteWorker.RunWorkerAsync(new object[2] { VehicleType.Hazmat, false });
                m_RouteMessage = "Hazmat routes will avoid any area where Hazmat vehicles \r are specifically prohibited as well as tunnels. ";
            }
        }

        private void RouteScooter_Click(object sender, EventArgs e)
        {
            MessageLbl.Visible = false;
            if (ResultWindow != null)
            {
                ResultWindow.Dispose();
                ResultWindow.Visible = false;
            }

            if (!RouteWorker.IsBusy)
            {
                // Same flow as RouteAuto_Click, differing only in the vehicle type and the
                // explanatory message.
                RouteWorker.RunWorkerAsync(new object[2] { VehicleType.Scooter, false });
                m_RouteMessage = "Scooter/moped routes will avoid freeways/motorways, and to \r a lesser extent primary-class roads. Overall routing will avoid roads \rwhere slow traffic is prohibited and prefer lower-traffic roads. ";
            }
        }

        #endregion

        /// <summary>
        /// Runs on the worker thread. Invoke blocks until the UI thread has run each delegate, so
        /// the old results are off the map and the options are set before the calculation starts.
        /// </summary>
        private void RouteWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The render collection and the engine's options belong to the UI thread, which paints
            // and edits them, so the worker changes them there and only calculates here.
            Invoke((MethodInvoker)delegate
            {
                mapExplorer.renderCollection.Remove(m_Results);
                mapExplorer.renderCollection.Remove(m_ResultMatrix);
            });

            // Argument = object[2] => {VehicleType, bool IsNeedsMatrix}
            VehicleType vType = (VehicleType)((object[])(e.Argument))[0];
            bool matrix = (bool)((object[])(e.Argument))[1];

            try
            {
                Invoke((MethodInvoker)delegate
                {
                    m_RouteEngine.vehicleType = vType;
                    // Semi-trucks force U-turn avoidance, whatever the checkbox says. Every other
                    // vehicle follows the checkbox.
                    m_RouteEngine.AvoidUTurns = vType == VehicleType.Truck || cbUturn.Checked;
                });

                if (matrix)
                {
                    // The calculation itself runs here on the worker thread. The result array
                    // starts with the matrix flag, so the completion handler can tell which result
                    // type follows.
                    m_ResultMatrix = m_RouteEngine.CalculateManyToMany();
                    e.Result = new object[] { matrix, m_ResultMatrix };
                }
                else
                {
                    m_Results = m_RouteEngine.CalculateRoute();
                    e.Result = new object[] { matrix, m_Results};
                }
            }
            catch (RoutingException r)
            {
                // On a routing failure e.Result is never set, so the completion handler receives
                // null and draws nothing.
                MessageBox.Show(r.Message, "Routing Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void RouteWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // result = object[] { bool matrix, RouteResult / RouteResultMatrix}
            // Result is not read when the worker threw, and stays null when routing failed. In
            // either case nothing is drawn and no result window opens.
            object[] res = e.Error == null ? e.Result as object[] : null;
            // The as-cast above also yields null if the result is not an object array, and that
            // case skips drawing too.
            if (res != null)
            {
                bool matrix = (bool)res[0];
                if (matrix)
                {
                    // The matrix result is drawn without opening a result window; only a single
                    // route gets turn-by-turn instructions.
                    m_ResultMatrix = res[1] as RouteResultMatrix;
                    mapExplorer.renderCollection.Add(m_ResultMatrix);
                    MessageLbl.Text = m_RouteMessage;
                    MessageLbl.Visible = true;
                    this.Invalidate();
                }
                else
                {
                    m_Results = res[1] as RouteResult;
                    mapExplorer.renderCollection.Add(m_Results);
                    MessageLbl.Text = m_RouteMessage;
                    MessageLbl.Visible = true;
                    // Opens a fresh instructions window for this route; the route handlers close
                    // any earlier one before starting the worker.
                    ResultWindow = new RouteResultsWindow(m_Results);
                    ResultWindow.Visible = true;
                    this.Invalidate();
                }
            }
        }
    }
}
