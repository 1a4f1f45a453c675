/*
 * Gives the editor one shared ResourceManager for its localized strings, created on first use and
 * reused after that.
 */
using System.Resources;

namespace Camera_Control.Resources
{
    /// <summary>The editor's texts, from Resources.resx.</summary>
    public class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // The base name must match the embedded resource in this assembly, or
                    // GetString throws MissingManifestResourceException.
                    resourceManager = new ResourceManager("Camera_Control.Resources.Resources", typeof(Resources).Assembly);
                }
                return resourceManager;
            }
        }
    }
}
