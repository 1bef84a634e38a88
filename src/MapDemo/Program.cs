using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using OsmExplorer;

namespace MapDemo
{
    sealed class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // These calls must run before any form or control is created, or they have no effect.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the main form closes, and the process exits after that.
            Application.Run(new MainForm());
        }
    }
}
