// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult: the UI object a pointer raycast hit.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}
}
