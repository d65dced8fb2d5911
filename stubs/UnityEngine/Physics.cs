// Stand-in for Unity's UnityEngine.Physics 3D raycast: a ray against the 3D BoxColliders of active objects (the touch area).
using System;
using UnityEngine.Host;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>
		/// The nearest BoxCollider of an active object on a layer of the mask. As in Unity, a box the ray
		/// starts inside is not hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = maxDistance;
			foreach (GameObject root in Engine.Roots)
			{
				foreach (BoxCollider box in root.GetComponentsInChildren<BoxCollider>())
				{
					float t;
					Vector3 normal;
					if (((1 << box.gameObject.layer) & layerMask) != 0 && Hit(box, ray, out t, out normal) && t <= best)
					{
						best = t;
						found = true;
						hitInfo = new RaycastHit(box, ray.origin + ray.direction * t, normal, t);
					}
				}
			}
			return found;
		}

		// Slab test in the box's own frame: centre = position + rotation * (center scaled), half = size * |lossyScale| / 2.
		private static bool Hit(BoxCollider box, Ray ray, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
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
			int enterAxis = -1;
			float enterSide = 0f;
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
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > enter)
				{
					enter = t1;
					enterAxis = axis;
					enterSide = dir[axis] > 0f ? -1f : 1f;
				}
				exit = Math.Min(exit, t2);
			}
			if (enterAxis < 0 || enter < 0f || enter > exit)
			{
				return false;
			}
			t = enter;
			Vector3 local = enterAxis == 0 ? new Vector3(enterSide, 0f, 0f) : enterAxis == 1 ? new Vector3(0f, enterSide, 0f) : new Vector3(0f, 0f, enterSide);
			normal = rotation * local;
			return true;
		}
	}
}
