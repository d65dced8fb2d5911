/*
 * Sets a Selectable's interactable flag through a method call rather than the property.
 */
using UnityEngine.UI;

namespace DORRATO.UI.Helper
{
	public static class SelectableExtension
	{
		public static void SetInteractable(this Selectable selectable, bool interactable)
		{
			selectable.interactable = interactable;
		}
	}
}
