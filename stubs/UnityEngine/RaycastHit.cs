// Stand-in for Unity's UnityEngine.RaycastHit (3D): the game only asks Physics.Raycast whether it hit, so it holds nothing.
namespace UnityEngine
{
	public struct RaycastHit
	{
	}
}
