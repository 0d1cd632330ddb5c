/*
 * Editable object on a track that pairs a track data record with the WorldObject placed in the
 * world from it, and keeps its model as an index into ModelManager. ModelIndex, SetNextModel and
 * WorldMatrix act on the WorldObject. UpdateData copies the current model name and matrix back
 * into the record, while Collisions reads and writes the record directly.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
    public class TrackObject : IDisposable
    {
        TrackData.TrackObject data;
        WorldObject worldObject;

        int modelIndex;
        int materialIndex;

        /// <summary>
        /// Builds the world object from the record's name, model name and matrix, then finds the
        /// index of the model the world object ended up with.
        /// </summary>
        public TrackObject(TrackData.TrackObject data, World world)
        {
            this.data = data;
            worldObject = new WorldObject(data.Name, data.ModelName, data.WorldMatrix, world);

            modelIndex = GetModelIndex(worldObject.Model);
            materialIndex = GetMaterialIndex(worldObject.Material);
        }

        /// <summary>
        /// Linear search by reference over ModelManager; returns -1 when the model is not
        /// registered.
        /// </summary>
        private int GetModelIndex(MyModel model)
        {
            for (int i = 0; i < ModelManager.NumModels; i++)
            {
                if (ModelManager.GetModel(i) == model)
                {
                    return i;
                }
            }

            return -1;
        }

        private int GetMaterialIndex(Material material)
        {
            return -1;
        }

        /// <summary>
        /// Writes name and a pure translation to pos into data, then builds the world object from
        /// them. modelIndex must be a valid ModelManager index, since its model's name is read
        /// here.
        /// </summary>
        public TrackObject(TrackData.TrackObject data, string name, int modelIndex, int materialIndex, Vector3 pos, World world)
        {
            this.data = data;
            this.modelIndex = modelIndex;
            this.materialIndex = materialIndex;

            data.Name = name;
            data.WorldMatrix = Matrix.Identity;
            data.WorldMatrix.Translation = pos;
            worldObject = new WorldObject(data.Name, ModelManager.GetModel(modelIndex).Name, data.WorldMatrix, world);
        }

        /// <summary>
        /// Members that reach worldObject cannot be used after this.
        /// </summary>
        public void Dispose()
        {
            worldObject.Dispose();
            worldObject = null;
        }

        public TrackData.TrackObject Data
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Must run before Data is read if model or matrix edits should appear in the record.
        /// </summary>
        public void UpdateData()
        {
            data.ModelName = ModelManager.GetModel(modelIndex).Name;
            data.WorldMatrix = worldObject.WorldMatrix;
        }

        public float? Intersect(Ray ray)
        {
            return worldObject.Intersect(ray);
        }

        /// <summary>
        /// Wraps to 0 after the last model and also turns -1 into 0; e.g. with 3 models, 2 becomes
        /// 0. With no models registered the modulo by zero throws.
        /// </summary>
        public void SetNextModel()
        {
            modelIndex = (modelIndex + 1) % ModelManager.NumModels;

            SetModel();
        }

        /// <summary>
        /// Same wrap as SetNextModel, over MaterialManager's count.
        /// </summary>
        public void SetNextMaterial()
        {
            materialIndex = (materialIndex + 1) % MaterialManager.NumMaterials;

            SetMaterial();
        }

        public int ModelIndex
        {
            get
            {
                return modelIndex;
            }
            // The new value must be a valid ModelManager index, since the model is applied at
            // once.
            set
            {
                modelIndex = value;
                SetModel();
            }
        }

        public int MaterialIndex
        {
            get
            {
                return materialIndex;
            }
            set
            {
                materialIndex = value;
                SetMaterial();
            }
        }

        private void SetModel()
        {
            worldObject.Model = ModelManager.GetModel(modelIndex);
        }

        private void SetMaterial()
        {
        }

        /// <summary>
        /// Reads and writes the world object's matrix; the record only changes in UpdateData.
        /// </summary>
        public Matrix WorldMatrix
        {
            get
            {
                return worldObject.WorldMatrix;
            }
            set
            {
                worldObject.WorldMatrix = value;
            }
        }

        public bool Collisions
        {
            get
            {
                return data.EnableCollisions;
            }
            set
            {
                data.EnableCollisions = value;
            }
        }
    }
}
