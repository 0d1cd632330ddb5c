/*
 * Keeps every model in one static list, so a model's index is its place in the order AddModel was
 * called. Lookups go by index or by a linear search on name, and loading and unloading are passed
 * to each model in list order.
 */
using System.Collections.Generic;

namespace JetOut
{
    /// <summary>
    /// Static registry of the models; list order gives each model its index.
    /// </summary>
    public class ModelManager
    {
        private static List<MyModel> models = new List<MyModel>();

        public static int NumModels
        {
            get { return models.Count; }
        }

        public static void AddModel(MyModel model)
        {
            models.Add(model);
        }

        public static MyModel GetModel(int index)
        {
            // The list indexer throws for an index outside 0 to NumModels - 1.
            return models[index];
        }

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        public static MyModel GetModelByName(string name)
        {
            // With duplicate names, the one added first is returned.
            foreach (MyModel model in models)
            {
                if (model.Name == name)
                {
                    return model;
                }
            }

            return null;
        }

        public static void LoadGraphicsContent()
        {
            foreach (MyModel model in models)
            {
                model.Load();
            }
        }

        public static void UnloadGraphicsContent()
        {
            foreach (MyModel model in models)
            {
                model.Unload();
            }
        }
    }
}
