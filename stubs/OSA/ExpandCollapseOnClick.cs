// Stand-in for OSA's ExpandCollapseOnClick: only the type is used (a field of a views holder); it does nothing.
using UnityEngine;

namespace Com.TheFallenGames.OSA.Util
{
	public class ExpandCollapseOnClick : MonoBehaviour
	{
	}
}
