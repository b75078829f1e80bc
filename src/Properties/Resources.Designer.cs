using System.Globalization;
using System.Resources;

namespace SLMConfiguration.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("SLMConfiguration.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The colour of the status line for progress and success.
        /// </summary>
        internal static string StatusMessageColorBlue
        {
            get { return ResourceManager.GetString("StatusMessageColorBlue", Culture); }
        }

        /// <summary>
        /// The colour of the status line for errors.
        /// </summary>
        internal static string StatusMessageColorError
        {
            get { return ResourceManager.GetString("StatusMessageColorError", Culture); }
        }
    }
}
