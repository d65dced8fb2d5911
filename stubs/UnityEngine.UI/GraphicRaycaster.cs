// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster (nothing is drawn): a pointer raycast into the UI finds nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : MonoBehaviour
	{
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}
	}
}
