// Stand-in for the XNA Framework 1.0 API (see README): storage locations; the title location is the exe folder. Nothing is rasterised.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer
    {
        private StorageContainer()
        {
        }

        public static string TitleLocation
        {
            get { return AppContext.BaseDirectory; }
        }
    }
}
