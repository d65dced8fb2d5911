/*
 * Prize wheel screen. The wheel drifts slowly in Update while idle. OnSpin picks a weighted random
 * slot, grants and saves its reward at once, then starts the Spin coroutine. Spin tweens
 * m_rotateValue to a target angle while Update applies it to the axis and plays tick sounds, then
 * opens UIRewardMessage, whose close callback restores the controls. When DailySpinDay equals
 * Today a spin costs m_rouletteCost game points; otherwise it is free.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DORRATO.UI;
using DORRATO.Generic;
using DG.Tweening;
using DORRATO.UI.Helper;
using System;
using System.Collections.Generic;
using DORRATO.Data;
using DORRATO.Table;
using DORRATO;
using BBreaker.Data;

namespace BBreaker
{
	public class UIRoulette : UILayer
	{
		[Serializable]
		public class RandomReward
		{
			/// <summary>
			/// Running total of weights up to this entry, filled in OnOpen for GetTargetSlot.
			/// </summary>
			[HideInInspector]
			public float m_checkValue;
			public float m_percentage;
			public Reward m_reward;
		}

		public Transform m_axis;
		public Transform m_elements;
		public RewardInfo[] m_rewardInfos;
		public CanvasGroup m_controlCanvasGroup;
		public Button m_spinButton;
		public Button m_closeButton;
		public GameObject m_freeGroup;
		public GameObject m_payGroup;
		public Text m_costText;
		public Text m_gamePointsText;
		public float m_defSpeed = 0.1f;
		public bool m_isSpin = false;

		[Header("Audio")]
		public AudioClip m_startSfxClip;
		public AudioClip m_tickSfxClip;
		[Header("Random rewards")]
		public RandomReward[] m_rewards;
		
		private float m_targetAngle;
		/// <summary>
		/// Is -1 until the first spin; after that it holds the last won slot, whose enlarged icon
		/// is shrunk back.
		/// </summary>
		private int m_targetSlot = -1;
		private float m_rotateValue;
		private float m_maxPercentage;
		private Reward m_reward;
		private float m_befPlayValue;
		private float m_latestTickSfxPlay;


		[Header("Reward Advertising")]
		public Text m_rewardAdext;
		public GameObject m_rewardAdIndicator;
		public JumppingIndicator m_rewardAdJumpIndicator;


		protected override void OnOpen()
		{
			base.OnOpen();
			m_elements.localScale = Vector3.zero;
			m_elements.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

			m_maxPercentage = 0f;
			// m_rewards needs at least as many entries as m_rewardInfos, since entry i pairs with
			// slot i. This builds running totals: weights 50, 30, 20 give check values 50, 80, 100
			// and an m_maxPercentage of 100.
			for (int i = 0 ; i < m_rewardInfos.Length ; ++i)
			{
				m_maxPercentage		+= m_rewards[i].m_percentage;
				m_rewards[i].m_checkValue	= m_maxPercentage;

				m_rewardInfos[i].SetReward(m_rewards[i].m_reward);
			}

			m_costText.text	= string.Format("{0:n0}", SystemBehaviour<Configure>.Instance.m_rouletteCost);
			UpdateAssets();
			UpdatePaymentInfo();
			PrepareRewardAdvertising();

			EventMessenger.AddListener(Message.UpdateAssets, UpdateAssets);
		}

		protected override void OnClose()
		{
			EventMessenger.RemoveListener(Message.UpdateAssets, UpdateAssets);
			base.OnClose();
		}
		private void UpdateAssets()
		{
			m_gamePointsText.text = string.Format("{0:n0}", PlayerManager.GamePoints);
		}

		private void UpdatePaymentInfo()
		{
			m_freeGroup.SetActive(!(PlayerManager.Today == PlayerManager.DailySpinDay));
			m_payGroup.SetActive(PlayerManager.Today == PlayerManager.DailySpinDay);
		}

		private void Update()
		{
			if (!m_isSpin)
			{
				// Idle drift of m_defSpeed degrees per second, kept between 0 and 360.
				m_rotateValue += m_defSpeed * Time.deltaTime;
				m_rotateValue %= 360f;
			}
			else
			{
				// The spin tween drives the angle downward, so a tick is due each time it falls
				// another 30 degrees (one slot). Sounds are limited to one per 0.075 s.
				var deltaAngle = m_rotateValue - m_befPlayValue;
				if(deltaAngle <= -30)
				{
					m_befPlayValue = m_rotateValue;
					if((Time.time - m_latestTickSfxPlay) > 0.075f)
					{
						SystemBehaviour<DORRATO.Sound.SoundManager>.Instance.PlayUISfx(m_tickSfxClip);
						m_latestTickSfxPlay = Time.time;
					}
				}
			}
			m_axis.rotation = Quaternion.Euler(0f, 0f, m_rotateValue);
		}

		private void ResetSpinControl()
		{
			m_isSpin	  = false;

			m_closeButton.interactable	  = true;
			m_spinButton.interactable	  = true;
			m_closeByBackkey = true;

			UpdatePaymentInfo();
			m_controlCanvasGroup.DOFade(1f, 0.25f);

			if (0 <= m_targetSlot)
			{
				m_rewardInfos[m_targetSlot].transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
			}
		}

		private IEnumerator Spin(float targetAngle)
		{
			m_closeByBackkey = false;
			m_spinButton.interactable  = false;
			m_closeButton.interactable = false;
			m_controlCanvasGroup.DOFade(0f, 0.25f);

			SystemBehaviour<DORRATO.Sound.SoundManager>.Instance.PlayUISfx(m_startSfxClip);

			m_befPlayValue = m_rotateValue;

			DOTween.To(x => 
			{
				m_rotateValue = x;
			}, m_rotateValue, m_targetAngle, 7f).SetEase(Ease.InOutCubic);

			// Waits 6.5 s of the 7 s tween before the bounce and highlight.
			yield return new WaitForSeconds(6.5f);

			m_axis.DOScale(Vector3.one, 1f).SetEase(Ease.OutBounce);
			
			yield return new WaitForSeconds(0.2f);

			m_rewardInfos[m_targetSlot].transform.DOScale(Vector3.one * 2f, 0.5f).SetEase(Ease.OutBounce);

			{
				// Sets the angle to the winning slot's 30-degree position, which equals the
				// tween's end angle modulo 360.
				m_rotateValue = m_targetSlot * 30f;
			}

			// Controls come back only when the reward message closes.
			UIManager.Instance.Open<UIRewardMessage>("RewardMessage", m_reward).OnClosedCallback = ResetSpinControl;
		}

		private int GetTargetSlot()
		{
			// Seeds the generator from whole seconds since start, then rolls within the summed
			// weights.
			UnityEngine.Random.InitState((int)Time.time);

			var percentage = UnityEngine.Random.Range(0f, m_maxPercentage);
			for (int i = 0 ; i < m_rewards.Length ; ++i)
			{
				// The first entry whose running total reaches the roll wins: with totals 50, 80,
				// 100, a roll of 65 picks slot 1. If no entry matches, slot 0 is returned.
				if (percentage <= m_rewards[i].m_checkValue)
				{
					return i;
				}
			}

			return 0;
		}

		public void OnSpin()
		{
            // A spin already taken today costs points. If they can't be paid, the Shop opens and
            // nothing spins.
            if (PlayerManager.Today == PlayerManager.DailySpinDay)
            {
                if(!PlayerManager.ConsumeGamePoint(SystemBehaviour<Configure>.Instance.m_rouletteCost))
                {
                    UIManager.Instance.Open("Shop");
                return;
                }
            }

			m_isSpin = true;

			if (0 <= m_targetSlot)
			{
				m_rewardInfos[m_targetSlot].transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
			}

			m_targetSlot	= GetTargetSlot();
			// Four full backward turns plus the remainder to the slot. For slot 2 this is -1440 -
			// 300 = -1740, which equals 60 degrees (2 × 30) modulo 360.
			m_targetAngle	= -1440f - (360f - (m_targetSlot * 30f));
			m_reward	= m_rewards[m_targetSlot].m_reward;
			// The reward is granted and saved before the animation starts.
			PlayerManager.UpdateDailySpin();
			PlayerManager.AddReward(m_reward);
			PlayerManager.Save();

			StartCoroutine(Spin(m_targetAngle));
		}

		public void OnShop()
		{
			UIManager.Instance.Open("Shop");
		}

		private void PrepareRewardAdvertising()
		{
			if (m_rewardAdext)
			{
				var reward = SystemBehaviour<Configure>.Instance.GetAdvertisingReward();
				m_rewardAdext.text = string.Format("x {0:n0}", reward.m_count);
			}

			UpdateRewardAdStatus();
		}

		private void UpdateRewardAdStatus()
		{
			var isReady = SystemBehaviour<ADManager>.Instance.IsReadyToRewardAdvertising();

			if (m_rewardAdIndicator)
			{
				m_rewardAdIndicator.SetActive(isReady);
			}
			m_rewardAdJumpIndicator.IsActive = isReady;
		}
		public void OnAdvertising()
		{
			MainScene.Instance.ShowCommonRewardAdvertising(result =>
			{
				UpdateAssets();
				UpdateRewardAdStatus();
			});
		}
	}
}
