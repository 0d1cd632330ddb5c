/*
 * Static registry of materials, kept both in a list in insertion order and in a dictionary keyed
 * by material name. AddMaterial writes to both. NumMaterials counts the list, GetMaterial reads
 * the dictionary, and LoadGraphicsContent and UnloadGraphicsContent walk the list in insertion
 * order.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace JetOut
{
    public class MaterialManager
    {
        private static List<Material> materials = new List<Material>();
        private static Dictionary<string, Material> materialsByName = new Dictionary<string, Material>();

        public static int NumMaterials
        {
            get
            {
                return materials.Count;
            }
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public static Material GetMaterial(string name)
        {
            Material m = null;
            if (!materialsByName.TryGetValue(name, out m))
            {
                return null;
            }

            return m;
        }

        /// <summary>
        /// A second material with the same name replaces the dictionary entry but both stay in the
        /// list, so both are counted, loaded and unloaded.
        /// </summary>
        public static void AddMaterial(Material mtl)
        {
            materialsByName[mtl.Name] = mtl;
            materials.Add(mtl);
        }

        public static void LoadGraphicsContent()
        {
            foreach (Material m in materials)
            {
                m.Load();
            }
        }

        public static void UnloadGraphicsContent()
        {
            foreach (Material m in materials)
            {
                m.Unload();
            }
        }

     }
}
