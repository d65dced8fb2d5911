// Stand-in for Google Mobile Ads' BannerView (no drawing): loads on a later frame, logs show and hide.
using System;
using UnityEngine;
using Stubs;

namespace GoogleMobileAds.Api
{
	public class BannerView
	{
		private readonly string m_adUnitId;
		private readonly AdSize m_size;
		private readonly AdPosition m_position;
		private bool m_destroyed;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			m_adUnitId = adUnitId;
			m_size = adSize;
			m_position = position;
		}

		public void LoadAd(AdRequest request)
		{
			// This load never fails, unlike the real SDK, which fetches an ad and may raise
			// OnAdFailedToLoad.
			LaterFrame.Run(() =>
			{
				EventHandler<EventArgs> handler = OnAdLoaded;
				if (!m_destroyed && handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			});
		}

		public void Show()
		{
			Debug.Log("[Ads] Banner shown: " + m_size + " at " + m_position + " (" + m_adUnitId + ")");
		}

		public void Hide()
		{
			Debug.Log("[Ads] Banner hidden: " + m_size + " at " + m_position + " (" + m_adUnitId + ")");
		}

		public void Destroy()
		{
			m_destroyed = true;
		}
	}
}
