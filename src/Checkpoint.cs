/*
 * Turns one checkpoint record's two endpoints into a vertical plane and a bounding sphere for
 * crossing tests, and draws it as one line. The plane and sphere are built only when the
 * constructor's flag is set, and the endpoint and finish-line properties write straight into the
 * shared record.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace JetOut
{
	public class Checkpoint
	{
		TrackData.Checkpoint data;
		Plane plane;
		BoundingSphere boundingSphere;

		public Checkpoint(TrackData.Checkpoint data, bool update)
		{
			this.data = data;
			if (update)
				Update();
		}

		public TrackData.Checkpoint Data
		{
			get { return data; }
		}

		private void Update()
		{
			// The third point lies 100 units straight above Point2, so the plane is vertical and
			// contains the segment between the two endpoints.
			Vector3[] points = new Vector3[3];
			points[0] = data.Point1;
			points[1] = data.Point2;
			points[2] = data.Point2 + new Vector3(0, 100.0f, 0);
			plane = new Plane(points[0], points[1], points[2]);
			boundingSphere = BoundingSphere.CreateFromPoints(points);
		}

		public void UpdateData()
		{
		}

		public Vector3 StartPoint
		{
			get { return data.Point1; }
			set { data.Point1 = value; }
		}

		public Vector3 EndPoint
		{
			get { return data.Point2; }
			set { data.Point2 = value; }
		}

		public bool Finishline
		{
			get { return data.Finishline; }
			set { data.Finishline = value; }
		}

		public bool Collide(Vector3 pos, Vector3 vel, float radius)
		{
			
			
			// A cheap test comes first: if the position is further outside the sphere than one
			// step of travel plus the mover's diameter, no crossing is possible.
			Vector3 diff = pos - boundingSphere.Center;
			float sphereDistance = diff.Length() - boundingSphere.Radius;
			float velLength = vel.Length();
			float lengthLimit = velLength + 2.0f * radius;
			if (sphereDistance > lengthLimit)
				return false;

			// The ray must meet the plane ahead of pos within velLength, the distance covered this
			// step; with a velocity of length 5, a plane 3 units ahead counts and one 7 units
			// ahead does not.
			vel.Normalize();
			Ray r = new Ray(pos, vel);
			float? dist = r.Intersects(plane);
			if (dist.HasValue && dist.Value < velLength)
				return true;

			return false;
		}

		public void Render(LineRenderer lineRenderer)
		{
			Color standardColor = Color.Red;
			Color finishLineColor = Color.Blue;

			// Must be called between the renderer's Begin and End; the finish line is drawn blue
			// and every other checkpoint red.
			lineRenderer.Vertices[0].Position = StartPoint;
			lineRenderer.Vertices[1].Position = EndPoint;

			if (data.Finishline)
			{
				lineRenderer.Vertices[0].Color = finishLineColor;
				lineRenderer.Vertices[1].Color = finishLineColor;
			}
			else
			{
				lineRenderer.Vertices[0].Color = standardColor;
				lineRenderer.Vertices[1].Color = standardColor;
			}

			lineRenderer.Render(1);
		}
	}
}
