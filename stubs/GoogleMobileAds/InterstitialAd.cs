// Stand-in for Google Mobile Ads' InterstitialAd (no drawing): loads on a later frame; Show raises OnAdOpening then OnAdClosed.
using System;
using UnityEngine;
using Stubs;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		private readonly string m_adUnitId;
		private bool m_loaded;
		private bool m_destroyed;

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId)
		{
			m_adUnitId = adUnitId;
		}

		public bool IsLoaded()
		{
			return m_loaded;
		}

		public void LoadAd(AdRequest request)
		{
			// Nobody listens for this ad's load event, so loading only sets IsLoaded.
			LaterFrame.Run(() =>
			{
				if (!m_destroyed)
				{
					m_loaded = true;
				}
			});
		}

		public void Show()
		{
			if (!m_loaded)
			{
				Debug.Log("[Ads] Interstitial not loaded: " + m_adUnitId);
				return;
			}

			m_loaded = false;
			Debug.Log("[Ads] Interstitial shown: " + m_adUnitId);
			Raise(OnAdOpening);
			Raise(OnAdClosed);
		}

		public void Destroy()
		{
			m_destroyed = true;
			m_loaded = false;
		}

		private void Raise(EventHandler<EventArgs> handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
