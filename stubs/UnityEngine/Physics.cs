// Stand-in for Unity's UnityEngine.Physics 3D raycast (not simulated yet: a ray hits nothing).
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
