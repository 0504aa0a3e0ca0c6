/*
 * Repeats strings and looks up localized strings in the AppResources resource table, creating the
 * ResourceManager on first use and reusing it afterward.
 */
using System.Linq;
using System.Text;
using System.Reflection;
using System.Resources;

namespace MasterDrummer
{
    public static class StringTools
    {
        private static ResourceManager resourceManager;

        public static string Multiply(this string source, int multiplier)
        {
            // Capacity is preset to the final length; a multiplier of 0 returns an empty string.
            StringBuilder builder = new StringBuilder(multiplier * source.Length);
            for (int i = 0; i < multiplier; i++)
                builder.Append(source);
            return builder.ToString();
        }

        private static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager("MasterDrummer.Resources.AppResources",
                        Assembly.GetExecutingAssembly());
                }

                return resourceManager;
            }
        }

        public static string Load(string name)
        {
            // Looks up the name in the current UI culture; a name that is not found yields null.
            return ResourceManager.GetString(name);
        }
    }
}
