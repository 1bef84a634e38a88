/*
 * Builds a read-only three-column grid that shows one route's summary and its step-by-step
 * directions. The constructor first calls InitializeComponent so the grid and its columns exist.
 * It then appends rows in a fixed order: a bold underlined stats header, origin, destination,
 * distance, estimated time, runtime, a blank spacer, a directions header, and one row per
 * direction. Each direction row formats its time using the units picked for the whole route's
 * total time, so every step uses the same units.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OsmExplorer.Routing;

namespace OsmExplorer
{
    public class RouteResultsWindow : Form
    {
        private DataGridView RouteResultTable;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn Column3;
        private IContainer components = null;
        // The two weights of the direction rows, shared by every row of every window.
        private static readonly Font BoldFont = new Font("Arial", 9, FontStyle.Bold);
        private static readonly Font RegularFont = new Font("Arial", 9, FontStyle.Regular);

        public RouteResultsWindow(RouteResult results)
        {
            // Must run before any row is built, since CreateCells takes its cell count and types
            // from the grid's columns.
            InitializeComponent();

            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            // Rows given only two values leave the third cell empty.
            row.SetValues("Route Stats", string.Empty);
            row.DefaultCellStyle.Font = new Font("Arial", 9, FontStyle.Bold | FontStyle.Underline);
            this.RouteResultTable.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            row.SetValues("Origin", results.StartLocation.ToString());
            this.RouteResultTable.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            row.SetValues("Destination", results.EndLocation.ToString());
            this.RouteResultTable.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            // Converted to decimal and rounded to two places, so 12.3456 miles shows as "12.35
            // miles".
            row.SetValues("Distance", Math.Round((decimal)results.TravelDistance.Miles, 2).ToString() + " miles");
            this.RouteResultTable.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            // Larger units appear only when nonzero: 1 day 2 h 5 min shows all three parts, while
            // 0 days 0 h 45 min shows just "45 min." Seconds are dropped, so anything under a
            // minute shows "0 min.".
            if (results.TravelTime.Days > 0)
                row.SetValues("Est. Travel Time", results.TravelTime.Days + " days " + results.TravelTime.Hours + " hrs. " + results.TravelTime.Minutes + " min.");
            else if (results.TravelTime.Hours > 0)
                row.SetValues("Est. Travel Time", results.TravelTime.Hours + " hrs. " + results.TravelTime.Minutes + " min.");
            else
                row.SetValues("Est. Travel Time", results.TravelTime.Minutes + " min.");
            this.RouteResultTable.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            // The cast drops the fraction, so 12.9 ms shows "12 ms". Being checked, it throws
            // OverflowException instead of wrapping when the value exceeds int.MaxValue.
            row.SetValues("Runtime", checked((int)results.AlgorithmRuntime.TotalMilliseconds).ToString() + " ms");
            this.RouteResultTable.Rows.Add(row);

            // Print Directions
            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            row.SetValues("", "");
            this.RouteResultTable.Rows.Add(row);

            row = new DataGridViewRow();
            row.CreateCells(RouteResultTable);
            row.SetValues("Driving Directions", "Distance (mi)", "Travel Time");
            row.DefaultCellStyle.Font = new Font("Arial", 9, FontStyle.Bold | FontStyle.Underline);
            this.RouteResultTable.Rows.Add(row);

            foreach (Direction direction in results.Directions)
            {
                row = new DataGridViewRow();
                row.CreateCells(RouteResultTable);
                // The branch tests the route's total time, not this step's cumulative time, so an
                // early step on a multi-day route still prints "0 days 0 hrs.".
                if (results.TravelTime.Days > 0)
                    row.SetValues(direction.DirectionMsg, Math.Round((decimal)direction.CumulativeDistance.Miles, 2).ToString(), direction.CumulativeTravelTime.Days + " days " + direction.CumulativeTravelTime.Hours + " hrs. " + direction.CumulativeTravelTime.Minutes + " min.");
                else if (results.TravelTime.Hours > 0)
                    row.SetValues(direction.DirectionMsg, Math.Round((decimal)direction.CumulativeDistance.Miles, 2).ToString(), direction.CumulativeTravelTime.Hours + " hrs. " + direction.CumulativeTravelTime.Minutes + " min.");
                else
                    row.SetValues(direction.DirectionMsg, Math.Round((decimal)direction.CumulativeDistance.Miles, 2).ToString(), direction.CumulativeTravelTime.Minutes + " min.");
                // Left and right turns are bold, and every other movement uses the regular weight.
                if (direction.Movement == MovementType.Right || direction.Movement == MovementType.Left)
                {
                    row.DefaultCellStyle.Font = BoldFont;
                }
                else
                    row.DefaultCellStyle.Font = RegularFont;
                this.RouteResultTable.Rows.Add(row);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose call, not when run from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The columns are read-only and not sortable, and users cannot add or delete rows, so the
        /// row order built by the constructor stays fixed. The first column is 250 wide to fit the
        /// labels and direction messages.
        /// </summary>
        private void InitializeComponent()
        {
            this.RouteResultTable = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.RouteResultTable)).BeginInit();
            this.SuspendLayout();
            // 
            // RouteResultTable
            // 
            this.RouteResultTable.AllowUserToAddRows = false;
            this.RouteResultTable.AllowUserToDeleteRows = false;
            this.RouteResultTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RouteResultTable.Columns.AddRange(new DataGridViewColumn[] {
                this.Column1,
                this.Column2,
                this.Column3});
            this.RouteResultTable.Dock = DockStyle.Fill;
            this.RouteResultTable.Location = new Point(0, 0);
            this.RouteResultTable.Name = "RouteResultTable";
            this.RouteResultTable.Size = new Size(493, 266);
            this.RouteResultTable.TabIndex = 0;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Column1.Width = 250;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // RouteResultsWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(493, 266);
            this.Controls.Add(this.RouteResultTable);
            this.Name = "RouteResultsWindow";
            this.Text = "Route Results";
            ((ISupportInitialize)(this.RouteResultTable)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
