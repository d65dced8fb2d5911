// Stand-in for Google Mobile Ads' RewardBasedVideoAd (no drawing): loads on a later frame; Show raises OnAdRewarded then OnAdClosed.
using System;
using UnityEngine;
using Stubs;

namespace GoogleMobileAds.Api
{
	public class RewardBasedVideoAd
	{
		private static readonly RewardBasedVideoAd s_instance = new RewardBasedVideoAd();

		private bool m_loaded;
		private string m_adUnitId;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		public static RewardBasedVideoAd Instance
		{
			get { return s_instance; }
		}

		private RewardBasedVideoAd()
		{
		}

		public void LoadAd(AdRequest request, string adUnitId)
		{
			m_adUnitId = adUnitId;
			LaterFrame.Run(() =>
			{
				m_loaded = true;
				EventHandler<EventArgs> handler = OnAdLoaded;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			});
		}

		public bool IsLoaded()
		{
			return m_loaded;
		}

		public void Show()
		{
			if (!m_loaded)
			{
				Debug.Log("[Ads] Rewarded video not loaded: " + m_adUnitId);
				return;
			}

			m_loaded = false;
			Debug.Log("[Ads] Rewarded video shown: " + m_adUnitId);
			// This rewards at once and closes in the same call, while the real ad plays a video
			// first.
			EventHandler<Reward> rewarded = OnAdRewarded;
			if (rewarded != null)
			{
				rewarded(this, new Reward());
			}
			EventHandler<EventArgs> closed = OnAdClosed;
			if (closed != null)
			{
				closed(this, EventArgs.Empty);
			}
		}
	}
}
