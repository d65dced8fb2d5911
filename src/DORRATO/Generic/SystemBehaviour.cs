using UnityEngine;

namespace DORRATO.Generic
{
	/// <summary>
	/// Persistent system manager: the first instance is kept across scene loads, a later copy
	/// destroys itself.
	/// </summary>
	public class SystemBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T Instance { get; private set; }

		private void Awake()
		{
			if (null != Instance && this != Instance)
			{
				Log.Warning("Duplicated system - " + name);
				Destroy(gameObject);
				return;
			}

			Instance = this as T;
			DontDestroyOnLoad(gameObject);

			OnAwakeSingleton();
		}

		private void OnDestroy()
		{
			// A destroyed duplicate never became the instance, so it has nothing to tear down.
			if (this == Instance)
			{
				OnDestroySingleton();
			}
		}

		protected virtual void OnAwakeSingleton()
		{
		}

		protected virtual void OnDestroySingleton()
		{
			if (this == Instance)
			{
				Instance = null;
			}
		}

		public virtual void Initialize(System.Action<bool> callback)
		{
			if (null != callback)
			{
				callback(true);
			}
		}

		public void Initialize()
		{
			Initialize(null);
		}
	}
}
