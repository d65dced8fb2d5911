/*
 * Shows a queue of rewards one at a time. OnOpen fills m_rewardList and calls ShowReward after
 * 0.25 s, and each OnConfirm pops the next reward. Display slots from m_rewardInfos are used
 * round-robin, so the previous slot can drift up and fade out while the new one rises in. The
 * layer closes once the queue is empty.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Generic;
using DG.Tweening;
using System.Collections.Generic;
using BBreaker.Data;

namespace BBreaker
{
	public class UIRewardMessage : UILayer
	{
		public Button m_confirmButton;
		public RewardInfo[] m_rewardInfos;
		public AudioClip m_rewardSfxClip;
		public Text m_descText;

		private Reward m_curReward;
		private int m_slotIndex;
		private List<Reward> m_rewardList = new List<Reward>();

		protected override void OnOpen()
		{
			base.OnOpen();
			m_curReward	= null;

			for (int i = 0 ; i < m_rewardInfos.Length ; ++i)
			{
				m_rewardInfos[i].GetComponent<CanvasGroup>().alpha = 0f;
			}

			m_descText.color = new Color(m_descText.color.r, m_descText.color.g, m_descText.color.b, 0f);

			// Accepts either one Reward[] at index 0 or every argument as a separate Reward.
			if (Arguments[0] is Reward[])
			{
				m_rewardList.AddRange(Arguments[0] as Reward[]);
			}
			else
			{
				for (int i = 0 ; i < Arguments.Length ; ++i)
				{
					m_rewardList.Add(Arguments[i] as Reward);
				}
			}

			Invoke("ShowReward", 0.25f);
		}


		/// <summary>
		/// Returns whether a reward was left. On an empty queue it passes null, which closes the
		/// layer.
		/// </summary>
		private bool ShowReward()
		{
			if (0 < m_rewardList.Count)
			{
				var reward = m_rewardList[0];
				m_rewardList.RemoveAt(0);

				StartCoroutine(ShowReward(reward));

				return true;
			}

			StartCoroutine(ShowReward(null));
			
			return false;
		}

		private IEnumerator ShowReward(Reward reward)
		{
			m_closeByBackkey   = false;
			m_confirmButton.interactable = false;

			if (m_curReward != null)
			{
				// The slot used last is the one before m_slotIndex, with wrap-around: with 3 slots
				// and m_slotIndex 0 this is slot 2.
				var prevIndex = (m_slotIndex + m_rewardInfos.Length - 1) % m_rewardInfos.Length;
				m_rewardInfos[prevIndex].transform.DOLocalMoveY(30f, 0.3f);
				m_rewardInfos[prevIndex].GetComponent<CanvasGroup>().DOFade(0f, 0.3f);
				m_curReward	= null;
			}

			if (reward != null)
			{
				m_curReward = reward;
				var info	= m_rewardInfos[m_slotIndex];
				m_slotIndex = (m_slotIndex + 1) % m_rewardInfos.Length;

				info.SetReward(m_curReward);
				m_descText.text = m_curReward.Desc;
				m_descText.color = new Color(m_descText.color.r, m_descText.color.g, m_descText.color.b, 0f);
				m_descText.DOFade(1f, 0.8f);

				info.transform.localPosition = new Vector3(0f, -50f, 0f);
				info.transform.DOLocalMoveY(0f, 0.8f).SetEase(Ease.OutBack);
				info.GetComponent<CanvasGroup>().DOFade(1f, 0.8f);

				SystemBehaviour<DORRATO.Sound.SoundManager>.Instance.PlayUISfx(m_rewardSfxClip);
				
				// Input stays locked for 1 s so the 0.8 s entry tweens finish before the next
				// confirm.
				yield return new WaitForSeconds(1f);
				
				m_closeByBackkey   = true;
				m_confirmButton.interactable = true;
			}
			else
			{
				Close();
			}
		}

		public void OnConfirm()
		{
			if (m_closeByBackkey)
			{
				ShowReward();
			}
		}
	}
}
