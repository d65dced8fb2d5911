// Stand-in for Google Mobile Ads' GoogleMobileAds.Api setup types (no network): requests, sizes, positions, event args.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId)
		{
			Debug.Log("[Ads] Initialized: " + appId);
		}

		/// <summary>
		/// This is empty here, while the real SDK mutes ad audio.
		/// </summary>
		public static void SetApplicationMuted(bool muted)
		{
		}

		public static void SetiOSAppPauseOnBackground(bool pause)
		{
		}
	}

	public class AdRequest
	{
		private AdRequest()
		{
		}

		public class Builder
		{
			/// <summary>
			/// This ignores the id, which the real builder records.
			/// </summary>
			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize("Banner");
		public static readonly AdSize MediumRectangle = new AdSize("MediumRectangle");

		private readonly string m_name;

		private AdSize(string name)
		{
			m_name = name;
		}

		public override string ToString()
		{
			return m_name;
		}
	}

	public enum AdPosition
	{
		Top
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
	}
}
