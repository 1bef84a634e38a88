/*
 * Shows a read-only two-column grid of the attributes of one RoadLink. The constructor first
 * builds the grid in InitializeComponent, then appends one property/value row per attribute in a
 * fixed order: identifiers, travel direction, end points, speed, length, one row per name, road
 * category, then the access and feature flags. Every value is turned into text with ToString, so
 * its wording follows that type's ToString. Dispose releases the components container, which the
 * shown code never assigns, so it stays null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OsmExplorer.Spatial;
using OsmExplorer.Units;

namespace OsmExplorer
{
    public class LinkQuery : Form
    {
        /// <summary>
        /// The grid and its two columns are created in InitializeComponent; each added row needs
        /// them to exist first.
        /// </summary>
        private DataGridView QueryResults;
        private DataGridViewTextBoxColumn Property;
        private DataGridViewTextBoxColumn Value;
        private System.ComponentModel.IContainer components = null;

        public LinkQuery(RoadLink rl)
        {
            // This must run before any row is built, because CreateCells reads the grid's columns
            // to give each row one cell per column; SetValues then fills those cells in column
            // order, Property then Value.
            InitializeComponent();

            var row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] {"LinkId", rl.LinkId.ToString()});
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "WayId", rl.WayId.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Travel Direction", rl.DirectionOfTravel.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "First Point", rl.FirstPoint.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Last Point", rl.LastPoint.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            // The speed is converted to miles per hour, cast to decimal and rounded to one decimal
            // place, so 29.96 becomes 30.0; decimal rounding of a midpoint goes to the even digit,
            // so 12.25 shows as 12.2.
            row.SetValues(new object[] { "Speed MPH", Math.Round((decimal)rl.Flags.TravelSpeed.SpeedValue(SpeedUnits.MilesPerHour),1).ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            // Unlike speed, the length is not rounded and shows every digit Meters.ToString gives.
            row.SetValues(new object[] { "Length (m)", rl.Flags.TravelDistance.Meters.ToString()});
            QueryResults.Rows.Add(row);

            // The counter is incremented before it is used, so labels start at "Name 1". A link
            // with no names adds no name rows, and the name rows keep the order in which Names
            // yields them.
            int i = 0;
            foreach(var s in rl.Names)
            {
                row = new DataGridViewRow();
                row.CreateCells(QueryResults);
                row.SetValues(new object[] { "Name " + ++i, s });
                QueryResults.Rows.Add(row);
            }

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Road Category", rl.Category.ToString()});
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Tollway", rl.Flags.Tollway.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Tunnel", rl.Flags.Tunnel.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Bridge", rl.Flags.Bridge.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Private Access", rl.Flags.PrivateAccess.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Permissive Access", rl.Flags.PermissiveAccess.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Motor Vehicles Permitted", rl.Flags.MotorVehicleAccess.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Bicycles Permitted", rl.Flags.BicycleAccess.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Mopeds Permitted", rl.Flags.MopedAccess.ToString() });
            QueryResults.Rows.Add(row);


            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Hazmat Permitted", rl.Flags.HazmatAccess.ToString() });
            QueryResults.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Stop Sign", rl.Flags.StopSign.ToString() });
            QueryResults.Rows.Add(row);


            row = new DataGridViewRow();
            row.CreateCells(QueryResults);
            row.SetValues(new object[] { "Traffic Signal", rl.Flags.TrafficSignal.ToString() });
            QueryResults.Rows.Add(row);
        }

        /// <summary>
        /// Dispose frees components only when called with disposing true. Base.Dispose is called in
        /// every case, and the Form disposes its child controls, including the grid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit and SuspendLayout are paired with EndInit and ResumeLayout at the end, so the
        /// grid settings take effect as one batch. Because users can neither add nor delete rows
        /// and cells are read-only, the grid only ever holds the rows the constructor adds. Docked
        /// to fill, it resizes with the form.
        /// </summary>
        private void InitializeComponent()
        {
            QueryResults = new DataGridView();
            Property = new DataGridViewTextBoxColumn();
            Value = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)QueryResults).BeginInit();
            SuspendLayout();

            QueryResults.AllowUserToAddRows = false;
            QueryResults.AllowUserToDeleteRows = false;
            QueryResults.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            QueryResults.Columns.AddRange(new DataGridViewColumn[] { Property, Value });
            QueryResults.Dock = DockStyle.Fill;
            QueryResults.Location = new Point(0, 0);
            QueryResults.Name = "QueryResults";
            QueryResults.ReadOnly = true;
            QueryResults.Size = new Size(393, 483);
            QueryResults.TabIndex = 0;

            Property.HeaderText = "Property";
            Property.Name = "Property";
            Property.ReadOnly = true;
            Property.Width = 150;

            Value.HeaderText = "Value";
            Value.Name = "Value";
            Value.ReadOnly = true;
            Value.Width = 200;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(393, 483);
            Controls.Add(QueryResults);
            Name = "LinkQuery";
            Text = "Link Query";
            ((System.ComponentModel.ISupportInitialize)QueryResults).EndInit();
            ResumeLayout(false);
        }
    }
}
