// Stand-in for Unity's UnityEngine.Canvas (no drawing): a marker component for the UI root.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
