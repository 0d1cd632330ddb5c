/*
 * Opens files under the title's install location, turning backslash-separated relative names into
 * the platform's separator. Callers own the returned streams and must dispose them.
 */
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    public class FileHelper
    {

        public static System.IO.FileStream LoadGameContentFile(string relativeFilename)
        {
            string path = Path.Combine(StorageContainer.TitleLocation,
                                        relativeFilename.Replace('\\', Path.DirectorySeparatorChar));
            // A missing file gives null rather than an exception.
            if (!File.Exists(path))
                return null;

            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public static System.IO.FileStream CreateGameContentFile(string relativeFilename)
        {
            string path = Path.Combine(StorageContainer.TitleLocation,
                                        relativeFilename.Replace('\\', Path.DirectorySeparatorChar));

            // FileMode.Create truncates a file that already exists.
            return File.Open(path, FileMode.Create, FileAccess.Write);
        }
    }
}
