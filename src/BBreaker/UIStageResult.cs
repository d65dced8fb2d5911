/*
 * Result screens shown after a stage. UIStageResult adds star collection to UIResult: two sliders
 * show progress toward the next star reward, taken from BeforeStarPoints modulo
 * m_starCountToReward. An intermediate reward is granted once at the halfway point, and the final
 * reward when the remainder comes back to zero. UIStageResultFailed shows the result text and a
 * random recommended item. UIStageResultSuccess reads the rating from its open arguments, plays
 * the earned stars with pooled effects, haptics and sound, then flies the newly earned stars to
 * the star icon; each arrival adds one point through IncStarPoint.
 */
using DG.Tweening;
using LevelData = NorlaZa.AlviRix.PBrick.LevelData;
using MoreMountains.NiceVibrations;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Table;
using DORRATO.UI;
using DORRATO.UI.Helper;
using DORRATO.Generic;
using DORRATO.Sound;


namespace BBreaker
{
    #region UIStageResult
    public class UIStageResult : UIResult
    {
        [Header("Star Collection")]
        public Transform m_starIconTransform;
        public ProgressiveSlider m_starRewardSlider;
        public ProgressiveSlider m_starCountSlider;

        public RewardInfo m_intermediateRewardInfo;
        public RewardInfo m_finalRewardInfo;
        public JumppingIndicator m_intermediateIndicator;
        public JumppingIndicator m_finalIndicator;

        #region UIResult
        protected override void OnOpen()
        {
            base.OnOpen();

            PrepareStarCollection();
        }
        #endregion

        #region Star collectoin
        /// <summary>
        /// Set when the final reward fires, so that later increments on the same screen do not move
        /// the reward slider back from full; PrepareStarCollection clears it on each open.
        /// </summary>
        private bool m_isRewarded = false;

        /// <summary>
        /// Gives the part of the current reward cycle already filled: 23 stars with 10 per reward
        /// gives 3 / 10 = 0.3. A zero m_starCountToReward makes the integer modulo throw.
        /// </summary>
        private float CalculateCollectionProgress()
        {
            int remainderStars = PlayerManager.BeforeStarPoints % Configure.Instance.m_starCountToReward;
            return Mathf.Min((float)remainderStars / Configure.Instance.m_starCountToReward, 1.0f);
        }

        private void PrepareStarCollection()
        {
            float progress = CalculateCollectionProgress();
            // Both sliders open at the same progress; IncStarPoint later animates them with
            // different durations.
            m_starRewardSlider.InitValue(progress);
            m_starCountSlider.InitValue(progress);

            // Reward info.
            m_intermediateRewardInfo.SetReward(Configure.Instance.m_starIntermediateReward);
            m_finalRewardInfo.SetReward(PlayerManager.StarFinalReward);

            m_isRewarded = false;
        }

        /// <summary>
        /// Adds stars and then checks the cycle. With 10 per reward, going from 9 to 10 leaves
        /// remainder 0 and grants the final reward. Any remainder from 5 to 9 grants the
        /// intermediate reward, but only once, because IsClaimedIntermediate guards it.
        /// </summary>
        protected void IncStarPoint(int amount)
        {
            PlayerManager.BeforeStarPoints = PlayerManager.BeforeStarPoints + amount;

            int remainderStars = PlayerManager.BeforeStarPoints % Configure.Instance.m_starCountToReward;
            var progress = (float)remainderStars / Configure.Instance.m_starCountToReward;

            if (0 == remainderStars)
            {
                // Give the star reward
                m_isRewarded = true;

                ADManager.Instance.HideMiddleBanner();
                // The final reward is read before ResetStarReward, so the message shows the reward
                // that was just earned.
                var reward = PlayerManager.StarFinalReward;
                PlayerManager.AddReward(reward);
                PlayerManager.ResetStarReward();
                PlayerManager.Save();

                UIManager.Instance.Open<UIRewardMessage>("RewardMessage", reward);
                UpdateAssets();

                m_finalIndicator.IsActive = true;

                // update star point progress
                m_starRewardSlider.SetValue(1.0f, 0.25f);
                // update star count progress
                m_starCountSlider.InitValue(0.0f);
            }
            else
            {
                // Give the intermediate reward
                if (Configure.Instance.m_starCountToReward / 2 <= remainderStars)
                {
                    if(false == PlayerManager.IsClaimedIntermediate)
                    {
                        ADManager.Instance.HideMiddleBanner();
                        PlayerManager.IsClaimedIntermediate = true;
                        PlayerManager.AddReward(Configure.Instance.m_starIntermediateReward);
                        PlayerManager.Save();

                        UIManager.Instance.Open<UIRewardMessage>("RewardMessage", Configure.Instance.m_starIntermediateReward);
                        UpdateAssets();

                        m_intermediateIndicator.IsActive = true;
                    }
                }

                // update star point progress
                if (false == m_isRewarded)
                    m_starRewardSlider.SetValue(progress, 0.25f);
            }
            // update star count progress
            m_starCountSlider.SetValue(progress, 0.65f);
        }
        #endregion
    }
    #endregion

    #region UIStageResultFailed
    /// <summary>
    /// Failure screen: after the base setup it shows a random ItemTable item as a recommendation
    /// and starts the timed reveal.
    /// </summary>
    public class UIStageResultFailed : UIStageResult
    {
        public ItemInfo m_recommendItemInfo;

        #region UIStageResult
        protected override void OnOpen()
        {
            base.OnOpen();

            m_recommendItemInfo.SetItem(SystemBehaviour<TableManager>.Instance.GetInstance<Data.ItemTable>().GetRandom());

            StartCoroutine(ShowResult());
        }
        #endregion

        #region Coroutine
        private IEnumerator ShowResult()
        {
            // With ads the screen waits 1.0s instead of 0.25s, presumably to leave room for the
            // ad banner.
            if(PlayerManager.IsNoAds)
            {
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
            }

            // The result text starts at zero scale and fully transparent, then over 0.5s it pops
            // in with overshoot and fades in; after that the sub groups are shown.
            if(m_resultText)
            {
                m_resultText.gameObject.SetActive(true);
                m_resultText.transform.localScale = Vector3.zero;
                m_resultText.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);
                m_resultText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_resultText.DOFade(1.0f, 0.5f);
            }

            yield return ShowSubGroups(0.5f);
        }
        #endregion
    }
    #endregion

    #region UIStageResultSuccess
    public class UIStageResultSuccess : UIStageResult
    {
        public RectTransform m_starAnchor;
        public Transform m_starGroup;

        public Transform[] m_starAnchors;
        public Image[] m_stars;
        public GameObject m_ratingFxPrefab;
        public AudioClip m_ratingSfxClip;
        public Button m_nextButton;

        public Image[] m_starFlyers;

        /// <summary>
        /// Three pooled effect slots, one for each star shown; OnClose returns them to the pool and
        /// clears them.
        /// </summary>
        private GameObject[] m_ratingFxs = new GameObject[3];
        /// <summary>
        /// Rating is used as the index of the last star: the loops run from 0 through Rating, so
        /// Rating 2 shows three stars. Values from 0 to 2 fit the three effect slots.
        /// </summary>
        protected int Rating { get; private set; }
        protected float RatingProgress { get; private set; }

        #region UIStageResult
        /// <summary>
        /// Arguments[4] is read as the rating and Arguments[5] as progress, only when they are
        /// present; otherwise both keep their default values.
        /// </summary>
        protected override void OnOpen()
        {
            // Star rating
            if (4 < Arguments.Length)
            {
                Rating = Convert.ToInt32(Arguments[4]);
            }

            // Star rating progress
            if (5 < Arguments.Length)
            {
                RatingProgress = Convert.ToSingle(Arguments[5]);
            }

            for(var i = 0; i < m_starFlyers.Length; i++)
            {
                m_starFlyers[i].gameObject.SetActive(false);
            }

            // Started before base.OnOpen: the coroutine hides the stars and then yields, so the
            // base setup, including PrepareStarCollection, finishes before any star is thrown.
            StartCoroutine(PlayRatingFx(Rating));

            base.OnOpen();
        }

        protected override void OnClose()
        {
            ADManager.Instance.HideMiddleBanner();

            for (int i = 0; i < m_ratingFxs.Length; i++)
            {
                if(null != m_ratingFxs[i])
                {
                    ObjectPoolManager.DestroyWithPool(m_ratingFxs[i]);
                    m_ratingFxs[i] = null;
                }
            }

            base.OnClose();
        }
        #endregion

        #region Custom method
        private void UpdateNextButtonState()
        {
            // Next is enabled only when the stage after CurrentLevel is available in Stage mode.
            m_nextButton.interactable = LevelManager.Instance.IsAvailableLevel(LevelData.Mode.Stage, (CurrentLevel + 1));
        }

        /// <summary>
        /// The flyer starts at the star's anchor and moves to the star icon while shrinking to zero
        /// over 0.7s. When it arrives, it adds one star point, plays the collect sound, punches the
        /// icon and hides itself.
        /// </summary>
        private void ThrowStar(int index)
        {
            m_starFlyers[index].gameObject.SetActive(true);
            m_starFlyers[index].transform.position = m_starAnchors[index].transform.position;
            m_starFlyers[index].transform.DOScale(0.0f, 0.7f).SetEase(Ease.InBack);
            m_starFlyers[index].transform.DOMove(m_starIconTransform.transform.position, 0.7f).SetEase(Ease.InBack).OnComplete(delegate ()
            {
                IncStarPoint(1);
                SystemBehaviour<SoundManager>.Instance.PlayUISfx("collect");
                m_starIconTransform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10, 1);
                m_starFlyers[index].gameObject.SetActive(false);
            });
        }
        #endregion

        #region Coroutine
        private IEnumerator PlayRatingFx(int rating)
        {
            for (var i = 0; i < m_stars.Length; i++)
            {
                m_stars[i].gameObject.SetActive(false);
            }

            if (PlayerManager.IsNoAds)
            {
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                yield return new WaitForSeconds(1.0f);
            }

            if (m_resultText)
            {
                m_resultText.gameObject.SetActive(true);
                m_resultText.transform.localScale = Vector3.zero;
                m_resultText.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);
                m_resultText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_resultText.DOFade(1.0f, 0.5f);
            }

            yield return new WaitForSeconds(0.4f);
            m_starGroup.gameObject.SetActive(true);

            // startPoint is the first star index that is new this time: a clear result of 3 with 2
            // points gained gives 1, so the stars at indexes 1 and 2 are thrown.
            var stage = PlayerManager.GetClearInfo(CurrentLevel);
            var additionalPoint = PlayerManager.StarPoints - PlayerManager.BeforeStarPoints;
            var startPoint = stage.m_result - additionalPoint;

            for (int i = 0; i <= rating; i++)
            {
                m_stars[i].gameObject.SetActive(true);
                var anchoredPosition = m_stars[i].transform.localPosition;
                // Each star drops from 100 units above its place and shrinks from triple size
                // while fading in, all over 0.5s.
                m_stars[i].transform.localPosition = anchoredPosition + new Vector3(0.0f, 100.0f, 0.0f);
                m_stars[i].transform.DOLocalMoveY(anchoredPosition.y, 0.5f, false).SetEase(Ease.OutBack);

                m_stars[i].transform.localScale = Vector2.one * 3.0f;
                m_stars[i].transform.DOScale(Vector2.one, 0.5f).SetEase(Ease.OutBack);
                m_stars[i].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                m_stars[i].DOFade(1.0f, 0.5f);

                yield return new WaitForSeconds(0.1f);

                // Rating effect
                m_ratingFxs[i] = ObjectPoolManager.InstantiateWithPool(m_ratingFxPrefab);
                // The effect is parented to the star's anchor and placed 40 units above it,
                // keeping the prefab's own scale.
                m_ratingFxs[i].transform.parent = m_starAnchors[i];
                m_ratingFxs[i].transform.localScale = m_ratingFxPrefab.transform.localScale;
                m_ratingFxs[i].transform.localPosition = new Vector3(0.0f, 40.0f, 0.0f);

                yield return new WaitForSeconds(0.1f);

                Configure.Instance.TriggerHaptics(HapticTypes.HeavyImpact);

                SystemBehaviour<SoundManager>.Instance.PlayFx(m_ratingSfxClip);

                yield return new WaitForSeconds(0.1f);
            }

            for (int i = 0; i <= rating; i++)
            {
                if (startPoint <= i)
                {
                    ThrowStar(i);
                    yield return new WaitForSeconds(0.2f);
                }
            }

            yield return ShowSubGroups(0.25f);
        }
        #endregion

        #region UIResult
        /// <summary>
        /// The next button is refreshed each time the base refreshes the stage info.
        /// </summary>
        protected override void UpdateStageInfo()
        {
            base.UpdateStageInfo();

            UpdateNextButtonState();
        }
        #endregion
    }
    #endregion
}
