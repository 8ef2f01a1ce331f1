/*
 * Starts the updater form from command-line arguments: base URL, list name, mode and an optional
 * parent program path.
 */
using System;
using System.Windows.Forms;

namespace Updater
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // With fewer than three arguments nothing runs, and arguments after the fourth are
            // ignored.
            if (args.Length > 3)
            {
                Application.Run(new Form1(args[0], args[1], args[2], args[3]));
            }
            else if (args.Length == 3)
            {
                Application.Run(new Form1(args[0], args[1], args[2], null));
            }
        }
    }
}
