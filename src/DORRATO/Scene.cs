using UnityEngine;

namespace DORRATO
{
	/// <summary>
	/// Base of a scene's root script.
	/// </summary>
	public class Scene : MonoBehaviour
	{
		protected virtual void Start()
		{
			Log.Trace("Start scene - " + name);
		}

		protected virtual void OnDestroy()
		{
			Log.Trace("Destroy scene - " + name);
		}
	}
}
