using System;
using System.IO;

namespace AltaRio.Core
{
    /// <summary>
    /// The one folder that holds the user settings and stored lists: AltaRio under the user's config
    /// folder. Worked out at each call, so a changed XDG_CONFIG_HOME takes effect at once.
    /// </summary>
    public static class AppDataFolder
    {
        public static string Path
        {
            get
            {
                string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AltaRio");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }
    }
}
