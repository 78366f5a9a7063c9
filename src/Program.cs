using System;
using System.Windows.Forms;
using ZalneLin.Properties;

namespace ZalneLin
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            ApplicationConfiguration.Initialize();
            Application.Run(new Home());
        }
    }

    internal static class ApplicationConfiguration
    {
        /// <summary>
        /// Ensures that the application enables visual styles, sets compatible text rendering,
        /// and configures system-aware high DPI mode.
        /// </summary>
        public static void Initialize()
        {
            // This must run before any window is created, because
            // SetCompatibleTextRenderingDefault throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
#if NETCOREAPP
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
        }
    }
}
