/*
 * Shows driving directions as a three-column grid. The constructor first appends summary rows: a
 * stats heading, origin, destination, distance, travel time and runtime. It then adds a blank
 * spacer, a heading row, and one row per direction in enumeration order. Each row gets its cells
 * from the grid's own columns before values are set, so value arrays map onto the three designer
 * columns and shorter arrays leave the trailing cells empty. Travel times use the coarsest unit
 * the whole route needs, and that same choice is applied to every direction row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using OOsm;
using OOsm.Routing;
using OOsm.Utilities;

namespace MapDemo
{
    public partial class RouteResultsWindow : Form
    {
        // The two weights of the direction rows, shared by every row of every window.
        private static readonly Font BoldFont = new Font("Arial", 9, FontStyle.Bold);
        private static readonly Font RegularFont = new Font("Arial", 9, FontStyle.Regular);

        public RouteResultsWindow(OOsm.Routing.Navigation.DrivingDirections directions)
        {
            InitializeComponent();

            // Add stats info...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                // CreateCells must come first: a new DataGridViewRow has no cells until it copies
                // the grid's column templates, and SetValues only fills cells that exist.
                newRow.CreateCells( this.RouteResultTable );

                newRow.SetValues(new object[] { "Route Stats", string.Empty } );
                // The font is set on this row's own default style, so only this heading row is
                // bold and underlined.
                newRow.DefaultCellStyle.Font = new Font( "Arial", 9, FontStyle.Bold | FontStyle.Underline );
                
                this.RouteResultTable.Rows.Add( newRow );
            }

            // Add Origin...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells( this.RouteResultTable );
                // The Address text is used when present. A null Address falls back to the
                // Location's text, so a point without an address still shows something.
                newRow.SetValues(new object[] { "Origin", 
                                                directions.Origin.Address == null ? 
                                                directions.Origin.Location.ToString() : 
                                                directions.Origin.Address.ToString()  } );

                this.RouteResultTable.Rows.Add( newRow );
            }

            // Add Destination...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells( this.RouteResultTable );
                newRow.SetValues(new object[] { "Destination", 
                                                directions.Destination.Address == null ? 
                                                directions.Destination.Location.ToString() : 
                                                directions.Destination.Address.ToString() } );

                this.RouteResultTable.Rows.Add( newRow );
            }

            // Add Distance...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells(this.RouteResultTable);
                // The distance is rounded to two decimals before formatting, e.g. 12.3456 shows as
                // "12.35 miles".
                newRow.SetValues(new object[] { "Distance",
                                                Math.Round( directions.TravelDistance(DistanceUnits.Miles), 2).ToString() + " miles" } );

                this.RouteResultTable.Rows.Add(newRow);
            }

            // Add Travel Time...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells(this.RouteResultTable);

                // Picks the coarsest non-zero unit: 1 day 2 h 5 min shows "1 days 2 hrs. 5 min.",
                // and 2 h 5 min drops the days. Under an hour, only minutes show, so seconds are
                // discarded (45 s shows "0 min.").
                if (directions.TravelTime.Days > 0)
                {
                    newRow.SetValues(new object[] { "Est. Travel Time",
                                                        directions.TravelTime.Days.ToString() + " days " + 
                                                        directions.TravelTime.Hours.ToString() + " hrs. " +
                                                        directions.TravelTime.Minutes.ToString() + " min." } );
                }
                else if (directions.TravelTime.Hours > 0)
                {
                    newRow.SetValues(new object[] { "Est. Travel Time",
                                                        directions.TravelTime.Hours.ToString() + " hrs. " +
                                                        directions.TravelTime.Minutes.ToString() + " min." } );
                }
                else
                {
                    newRow.SetValues(new object[] { "Est. Travel Time",
                                                        directions.TravelTime.Minutes.ToString() + " min." } );
                }

                this.RouteResultTable.Rows.Add(newRow);
            }

            // Add CalculationTime...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells(this.RouteResultTable);
                // TotalMilliseconds is rounded to a whole number, e.g. 153.6 shows as "154 ms".
                newRow.SetValues(new object[] { "Runtime",
                                                Math.Round( directions.CalculationTime.TotalMilliseconds, 0).ToString() + " ms" } );

                this.RouteResultTable.Rows.Add(newRow);
            }

            // Add Blank Space...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells(this.RouteResultTable);

                // Only two values are given, so the third cell also stays empty, giving a blank
                // separator row.
                newRow.SetValues(new object[] { "", "" });

                this.RouteResultTable.Rows.Add(newRow);
            }

            // Add Headings...
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells(this.RouteResultTable);
                // This is the only summary-area row that fills all three columns; it labels the
                // direction rows below.
                newRow.SetValues(new object[] { "Driving Directions", "Distance (mi)", "Travel Time" } );
                newRow.DefaultCellStyle.Font = new Font("Arial", 9, FontStyle.Bold | FontStyle.Underline);

                this.RouteResultTable.Rows.Add(newRow);
            }

            // Populate directions...
            foreach (OOsm.Routing.Navigation.Direction direction in directions)
            {
                DataGridViewRow newRow = new DataGridViewRow();

                newRow.CreateCells(this.RouteResultTable);

                // The format is chosen from the whole route's TravelTime, not this direction's
                // cumulative time, so every row uses the same units. On a multi-day route, early
                // rows read like "0 days 0 hrs. 15 min.".
                if (directions.TravelTime.Days > 0)
                {
                    // The distance and time columns show each direction's cumulative values rather
                    // than the single step's. Distance appears without a unit suffix because the
                    // heading carries "(mi)".
                    newRow.SetValues(new object[] { direction.Message,
                                                    Math.Round( direction.CumulativeDistance(DistanceUnits.Miles), 2).ToString(),
                                                     direction.CumulativeTravelTime.Days.ToString() + " days " + 
                                                     direction.CumulativeTravelTime.Hours.ToString() + " hrs. " +
                                                     direction.CumulativeTravelTime.Minutes.ToString() + " min." } );
                }
                else if (directions.TravelTime.Hours > 0)
                {
                    newRow.SetValues(new object[] { direction.Message,
                                                    Math.Round( direction.CumulativeDistance(DistanceUnits.Miles), 2).ToString(),
                                                     direction.CumulativeTravelTime.Hours.ToString() + " hrs. " + 
                                                     direction.CumulativeTravelTime.Minutes.ToString() + " min." } );
                }
                else
                {
                    newRow.SetValues(new object[] { direction.Message,
                                                    Math.Round( direction.CumulativeDistance(DistanceUnits.Miles), 2).ToString(),
                                                     direction.CumulativeTravelTime.Minutes.ToString() + " min." } );
                }

                // Bold the arrival and departure rows...
                if ( direction.IsArrival || direction.IsDeparture )
                    newRow.DefaultCellStyle.Font = BoldFont;
                else
                    newRow.DefaultCellStyle.Font = RegularFont;

                // Direction rows reuse the shared static fonts, so no Font is created per row;
                // arrival and departure rows get the bold one.
                this.RouteResultTable.Rows.Add(newRow);
            }
        }
    }
}
