/*
 * Loads an icon from the assembly's embedded resources on first use and caches it for all later
 * reads.
 */
using System.Drawing;

namespace FENTADOR.Properties
{
    /// <summary>
    /// The program's embedded resources.
    /// </summary>
    internal static class Resources
    {
        private static Icon s_icon;

        // Tray icon (Resources/icon.ico, embedded as FENTADOR.Resources.icon.ico).
        internal static Icon icon
        {
            get
            {
                if (s_icon == null)
                {
                    // The resource stream is disposed once the Icon is built, and the cached Icon
                    // serves every later read.
                    using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("FENTADOR.Resources.icon.ico"))
                    {
                        s_icon = new Icon(stream);
                    }
                }
                return s_icon;
            }
        }
    }
}
