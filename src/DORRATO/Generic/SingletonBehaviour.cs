using UnityEngine;

namespace DORRATO.Generic
{
	/// <summary>
	/// Scene singleton: the instance is set in Awake, and OnInitialize runs there at once.
	/// </summary>
	public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		public static T Instance { get; private set; }

		public static bool IsValidInstance
		{
			get { return null != Instance; }
		}

		private void Awake()
		{
			Instance = this as T;
			OnInitialize();
		}

		private void OnDestroy()
		{
			OnDestroySingleton();
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnDestroySingleton()
		{
			if (this == Instance)
			{
				Instance = null;
			}
		}
	}
}
