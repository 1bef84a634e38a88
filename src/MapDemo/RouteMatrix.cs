/*
 * Shows a route result matrix as a read-only grid. The constructor flattens the matrix into a
 * DataTable and binds it to the grid. The table's first column holds each row's origin, and there
 * is one further column per stop. Binding makes the grid generate its columns, which fires
 * ColumnAdded for each one. That handler turns sorting off, so the row order keeps matching the
 * matrix indices.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace MapDemo
{
    public partial class RouteMatrix : Form
    {
        public RouteMatrix(OOsm.Routing.IRouteResultMatrix matrix)
        {
            InitializeComponent();

            // Populate...
            DataTable table = new DataTable();

            // Create the required columns...
            DataColumn runTimeColumn = new DataColumn( string.Format( "Runtime: {0}s", Math.Round( ( decimal )( matrix.RunTime.TotalSeconds ), 3 ).ToString() ), typeof( string ) );
            table.Columns.Add( runTimeColumn );

            for ( int col = 0; col < matrix.StopCount; col++ )
            {
                // Headers come from row 0's destinations, so column col is taken to mean the same
                // destination in every row. DataTable rejects duplicate column names, so two stops
                // whose destinations print the same text make Add throw.
                DataColumn destinationColumn = new DataColumn( matrix[ 0, col ].Destination.ToString(), typeof( string ) );
                table.Columns.Add( destinationColumn );
            }

            // Populate the distance and time for each route...
            for ( int row = 0; row < matrix.StopCount; row++ )
            {
                DataRow newRow = table.NewRow();

                newRow[ 0 ] = matrix[ row, 0 ].Origin.ToString();

                for ( int col = 0; col < matrix.StopCount; col++ )
                {
                    double travelDistance = Math.Round( matrix[ row, col ].TravelDistance( OOsm.Utilities.DistanceUnits.Miles ), 2 );
                    string travelTime = matrix[ row, col ].TravelTime.ToString();

                    // The index is offset by one because column 0 holds the origin. A cell reads
                    // like "12.35, 00:25:00": miles rounded to two decimals, then the TimeSpan
                    // text.
                    newRow[ col + 1 ] = travelDistance.ToString() + ", " + travelTime;
                }

                table.Rows.Add( newRow );
            }

            // Bind the source...
            this.dataGridView1.DataSource = table;
        }

        /// <summary>
        /// 
        /// Force columns to not be sortable...
        /// 
        /// </summary>
        /// 
        private void dataGridView1_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }
    }
}
