// Stand-in for the Facebook SDK's Facebook.Unity (no network): Init calls back on a later frame, app activation is logged.
using Stubs;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result);

	public interface IAppLinkResult
	{
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(InitDelegate onInitComplete = null)
		{
			LaterFrame.Run(() =>
			{
				IsInitialized = true;
				Debug.Log("[Facebook] Initialized.");
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		public static void ActivateApp()
		{
			Debug.Log("[Facebook] App activated.");
		}

		public static class Mobile
		{
			/// <summary>
			/// There is never a deferred app link: the callback, if any, gets an empty result.
			/// </summary>
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				if (callback != null)
				{
					LaterFrame.Run(() => callback(new AppLinkResult()));
				}
			}
		}

		private class AppLinkResult : IAppLinkResult
		{
		}
	}
}
