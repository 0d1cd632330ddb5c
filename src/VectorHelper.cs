/*
 * Builds unit side and up vectors perpendicular to a direction.
 */
using System;
using Microsoft.Xna.Framework;

namespace JetOut
{
	public class VectorHelper
	{
		public static void CalcBaseVectors(Vector3 dir, ref Vector3 side, ref Vector3 up)
		{
			side = Vector3.Cross(new Vector3(0, 1, 0), dir);
			// Near-vertical directions fall back to the X axis.
			if (side.LengthSquared() < 0.1f)
				side = Vector3.Cross(new Vector3(1, 0, 0), dir);
			side.Normalize();
			up = Vector3.Cross(dir, side);
			up.Normalize();
		}
	}
}
