/*
 * Holds a model's content names and loads the render model plus an optional collision model from
 * the Content\Models folder. Registered users are notified after a load and before an unload. The
 * readers below rebuild the collision model from content data, reading its fields in a fixed
 * order.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace JetOut
{
	public class MyModel
	{
		private string modelName;
		private string boundingModelname;

		private Model model;
		private BoundingModel boundingModel;

		private Material material = null;
		private Matrix initMatrix = Matrix.Identity;

		Dictionary<string, Material> materialMap = new Dictionary<string, Material>();
		List<IModelUser> modelUsers = new List<IModelUser>();

		public MyModel(string modelName, string boundingModelName, Matrix initMatrix)
		{
			this.modelName = modelName;
			this.boundingModelname = boundingModelName;
			this.initMatrix = initMatrix;
		}

		/// <summary>
		/// The loaded state is judged by the render model alone.
		/// </summary>
		public bool IsLoaded()
		{
			return model != null;
		}

		public Dictionary<string, Material> Materials
		{
			get { return materialMap; }
		}

		public Material Material
		{
			get { return material; }
			set { material = value; }
		}

		public Matrix InitMatrix
		{
			get { return initMatrix; }
		}

		public bool HasMultiMaterials
		{
			get { return materialMap.Count != 0; }
		}

		public void Load()
		{
			model = BaseGame.Content.Load<Model>("Content\\Models\\" + modelName);
			if (boundingModelname != null)
				boundingModel = BaseGame.Content.Load<BoundingModel>("Content\\Models\\" + boundingModelname);

			// Users are told after both models are set, so they can read Model and BoundingModel.
			foreach (IModelUser user in modelUsers)
				user.OnModelLoaded();
		}

		public void Unload()
		{
			// Users are told before the references are cleared, so they can still read them.
			foreach (IModelUser user in modelUsers)
				user.OnModelUnloaded();

			model = null;
			boundingModel = null;
		}

		public Model Model
		{
			get { return model; }
		}

		public BoundingModel BoundingModel
		{
			get { return boundingModel; }
		}

		public string Name
		{
			get { return modelName; }
		}

		public void AddUser(IModelUser user)
		{
			modelUsers.Add(user);
		}

		public void RemoveUser(IModelUser user)
		{
			modelUsers.Remove(user);
		}
	}


	public class BoundingModelReader : ContentTypeReader<BoundingModel>
	{
		protected override BoundingModel Read(ContentReader input, BoundingModel existingInstance)
		{
			// The vertex list is read first, then the face list; this order must match how the
			// content was written.
			List<Vector3> vertices = input.ReadObject<List<Vector3>>();
			List<BoundingModelFace> faces = input.ReadObject<List<BoundingModelFace>>();
			return new BoundingModel(vertices, faces);
		}
	}

	public class BoundingModelFaceReader : ContentTypeReader<BoundingModelFace>
	{
		protected override BoundingModelFace Read(ContentReader input, BoundingModelFace existingInstance)
		{
			BoundingModelFace face = new BoundingModelFace();
			// Each face is a triangle: three vertex indices followed by its plane.
			face.v = new int[3];
			face.v[0] = input.ReadInt32();
			face.v[1] = input.ReadInt32();
			face.v[2] = input.ReadInt32();
			face.plane = input.ReadObject<Plane>();
			return face;
		}
	}
}
