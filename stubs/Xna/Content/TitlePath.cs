// Stand-in for the XNA Framework 1.0 API (see README): resolves the game's file names against the exe folder. Nothing is rasterised.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Content
{
    internal static class TitlePath
    {
        /// <summary>
        /// Backslashes are read as directory separators; a relative name is taken from the exe
        /// folder and an absolute one is used as is.
        /// </summary>
        public static string Resolve(string name)
        {
            string relative = name.Replace('\\', Path.DirectorySeparatorChar);
            return Path.Combine(AppContext.BaseDirectory, relative);
        }
    }
}
