/*
 * Entry point: enables visual styles, makes GDI text rendering the default, and runs the main
 * window. A TypeLoadException during startup is shown in a message box with the running CLR
 * version instead of crashing.
 */
using System;
using System.Windows.Forms;

namespace WeakPasswords
{
    internal static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Only TypeLoadException is caught here; any other exception still escapes Main.
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainWindow(MainWindow.Build.FalconIdentityProtectionDeploymentPlanner));
            }
            catch (TypeLoadException)
            {
                MessageBox.Show(
                    "Contoso Inspector requires .NET Framework 4.5 or higher." + Environment.NewLine +
                    $"Currently running with {Environment.Version.ToString()}.",
                    ".NET version mismatch", MessageBoxButtons.OK,
                    MessageBoxIcon.Stop);
            }
        }
    }
}
