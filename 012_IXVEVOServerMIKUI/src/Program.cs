/*
 * Entry point that turns on visual styles and makes GDI-based text rendering the default; both
 * calls must run before any window is created.
 */
using System;
using System.Windows.Forms;

namespace IXVEVO.Server.MIK.UI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
