// Stand-in for Unity's UnityEngine.Physics 3D raycast: a ray against the 3D BoxColliders of active objects (the touch area).
using System;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>
		/// Whether the ray hits a BoxCollider of an active object on a layer of the mask within maxDistance.
		/// As in Unity, a box the ray starts inside is not hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			foreach (GameObject root in Engine.Roots)
			{
				foreach (BoxCollider box in root.GetComponentsInChildren<BoxCollider>())
				{
					if (((1 << box.gameObject.layer) & layerMask) != 0 && Hit(box, ray, maxDistance))
					{
						return true;
					}
				}
			}
			return false;
		}

		// Slab test in the box's own frame: centre = position + rotation * (center scaled), half = size * |lossyScale| / 2.
		private static bool Hit(BoxCollider box, Ray ray, float maxDistance)
		{
			Transform tr = box.transform;
			Vector3 scale = tr.lossyScale;
			Quaternion rotation = tr.rotation;
			Quaternion inverse = Quaternion.Inverse(rotation);
			Vector3 center = tr.position + rotation * new Vector3(box.center.x * scale.x, box.center.y * scale.y, box.center.z * scale.z);
			Vector3 half = new Vector3(Math.Abs(box.size.x * scale.x), Math.Abs(box.size.y * scale.y), Math.Abs(box.size.z * scale.z)) * 0.5f;
			Vector3 o = inverse * (ray.origin - center);
			Vector3 d = inverse * ray.direction;
			float[] origin = { o.x, o.y, o.z };
			float[] dir = { d.x, d.y, d.z };
			float[] extent = { half.x, half.y, half.z };
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(dir[axis]) < 1e-9f)
				{
					if (Math.Abs(origin[axis]) > extent[axis])
					{
						return false;
					}
					continue;
				}
				float t1 = (-extent[axis] - origin[axis]) / dir[axis];
				float t2 = (extent[axis] - origin[axis]) / dir[axis];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			return enter >= 0f && enter <= exit && enter <= maxDistance;
		}
	}
}
