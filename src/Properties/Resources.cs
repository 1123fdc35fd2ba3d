/*
 * Exposes images embedded in the assembly as Bitmap properties. Each getter asks one shared
 * ResourceManager for an object by name under resourceCulture and casts the result to Bitmap. No
 * call order is required, because the manager is created on the first access from any getter.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PlutoManager.Properties
{
    /// <summary>
    /// The program's images, read from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Created on the first read of ResourceManager and then reused by every image getter, so
        /// the assembly's resources are opened only once.
        /// </summary>
        private static ResourceManager resourceMan;
        /// <summary>
        /// Never assigned in this class, so it stays null, and GetObject then looks the image up
        /// for the current UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        /// <summary>The resource manager of this class.</summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The base name must match the name of the embedded resource built from
                // Resources.resx; if it does not, the first image read throws a
                // MissingManifestResourceException.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("PlutoManager.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>Image Online.</summary>
        internal static Bitmap Online
        {
            // GetObject returns null for a name it cannot find, and casting null to Bitmap gives
            // null rather than throwing, so callers may receive a null image.
            get { return (Bitmap)ResourceManager.GetObject("Online", resourceCulture); }
        }

        /// <summary>Image OffLine.</summary>
        internal static Bitmap OffLine
        {
            get { return (Bitmap)ResourceManager.GetObject("OffLine", resourceCulture); }
        }

        /// <summary>Image NotAuthorize.</summary>
        internal static Bitmap NotAuthorize
        {
            get { return (Bitmap)ResourceManager.GetObject("NotAuthorize", resourceCulture); }
        }

        /// <summary>Image UDPSearched.</summary>
        internal static Bitmap UDPSearched
        {
            get { return (Bitmap)ResourceManager.GetObject("UDPSearched", resourceCulture); }
        }

        /// <summary>Image Search.</summary>
        internal static Bitmap Search
        {
            get { return (Bitmap)ResourceManager.GetObject("Search", resourceCulture); }
        }

        /// <summary>Image ClientManager.</summary>
        internal static Bitmap ClientManager
        {
            get { return (Bitmap)ResourceManager.GetObject("ClientManager", resourceCulture); }
        }

        /// <summary>Image EditList.</summary>
        internal static Bitmap EditList
        {
            get { return (Bitmap)ResourceManager.GetObject("EditList", resourceCulture); }
        }

        /// <summary>Image Publish.</summary>
        internal static Bitmap Publish
        {
            get { return (Bitmap)ResourceManager.GetObject("Publish", resourceCulture); }
        }

        /// <summary>Image PlayManager.</summary>
        internal static Bitmap PlayManager
        {
            get { return (Bitmap)ResourceManager.GetObject("PlayManager", resourceCulture); }
        }

        /// <summary>Image Upgrade.</summary>
        internal static Bitmap Upgrade
        {
            get { return (Bitmap)ResourceManager.GetObject("Upgrade", resourceCulture); }
        }

        /// <summary>Image ClientControl.</summary>
        internal static Bitmap ClientControl
        {
            get { return (Bitmap)ResourceManager.GetObject("ClientControl", resourceCulture); }
        }
    }
}
