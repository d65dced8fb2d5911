// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: a pointer position to raycast with.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public PointerEventData(EventSystem eventSystem)
		{
		}

		public Vector2 position { get; set; }
	}
}
