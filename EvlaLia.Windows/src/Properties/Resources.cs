using System.Drawing;

namespace EvlaLia.Windows.Properties
{
    /// <summary>
    /// Images built into the program. Each is a PNG embedded under the manifest resource name
    /// "EvlaLia.Windows.Properties.&lt;name&gt;.png"; each read gives a new image.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Shown over the main window while a layout loads.
        /// </summary>
        internal static Image Hourglass_100px => Load("Hourglass_100px"); // NO tr

        private static Image Load(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("EvlaLia.Windows.Properties." + name + ".png")) // NO tr
            using (var image = Image.FromStream(stream))
            {
                // A copy, so the image no longer needs the stream it was read from.
                return new Bitmap(image);
            }
        }
    }
}
