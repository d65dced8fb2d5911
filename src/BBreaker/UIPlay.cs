/*
 * Runs the in-game play screen. On open it reads a level number and a mode name from its
 * arguments, shows only that mode's root object, and subscribes to board messages; on close it
 * unsubscribes from the same messages. Those messages move a control panel between Ready,
 * InProgress and None. The panel state decides which button group is shown and which buttons
 * respond, and every item or action button checks it before calling the play board or the
 * Launcher. Score, stage rating, warning banner, item hints and a rewarded-ad item offer are
 * animated with DOTween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using NorlaZa.AlviRix.PBrick;
using DORRATO;
using DORRATO.Generic;
using DORRATO.UI;
using DORRATO.UI.Helper;
using DORRATO.Table;
using DORRATO.Sound;
using BBreaker.Context;
using PBrick = NorlaZa.AlviRix.PBrick;

namespace BBreaker {
	/// <summary>
	/// UI - play.
	/// </summary>
	public class UIPlay : DORRATO.UI.UILayer {
		/// <summary>
		/// In Ready the item buttons work before a launch. In InProgress the reset, recovery and
		/// speed-up buttons work while balls are out. In None both groups are hidden and the shop
		/// is disabled.
		/// </summary>
		public enum ControlPanelState {
			None,
			Ready,
			InProgress,
		}
		[Header("Play Board")]
		public BrickPlayBoard m_playBoard;
		[Header("Common Mode")]
		public Text m_gamePointsText;
		public Image m_titleBackground;
		public Text m_titleLabel;
		public Text m_lineLabel;
		public ProgressivePoint m_progressiveScore;
		public GameObject m_guideHelper1;
		public CanvasGroup m_warningCanvas;
		public AudioClip m_warningSfxClip;
		[Header("Item Rewards")]
		public string[] m_rewardItems;
		public ItemInfo m_adRewardItemInfo;
		public Transform m_adRewardDefaultAnchor;
		public Image m_adRewardIcon;
		public AudioClip m_adRewardClip;
		[Header("Stage Mode")]
		public ProgressivePoint m_stageScore;
		public ProgressiveSlider m_ratingProgressBar;
		/// <summary>
		/// Read at indices 0 to 2 only, one marker per PlayRating step; m_ratingIndicatorVfxs uses
		/// the same indices.
		/// </summary>
		public RectTransform[] m_ratingIndicators;
		public GameObject[] m_ratingIndicatorVfxs;
		public Transform m_starGroup;
		[Header("Classic Mode")]
		public Text m_bestClassicLevelLabel;
		public Text m_bestClassicScoreLabel;
		[Header("100Ball Mode")]
		public Text m_best100BallScoreLabel;
		[Header("Board Anchor")]
		public RectTransform m_playBoardRect;
		[Header("Modes Root")]
		public Transform[] m_modesRoot = new Transform[4];
		[Header("Item")]
		public ItemInstanceInfo m_bombItemInfo;
		public ItemInstanceInfo m_addballItemInfo;
		public ItemInstanceInfo m_resetItemInfo;
		public ItemInstanceInfo m_lineBombItemInfo;
		public ItemInstanceInfo m_powerBallItemInfo;
		public ItemInstanceInfo m_reflectBallItemInfo;
		/// <summary>
		/// All hint indicators, switched off together by ResetItemIndicators. Every element must be
		/// assigned, because the loop does not check for null.
		/// </summary>
		public GameObject[] m_itemIndicators;
		public GameObject m_bombIndicator;
		public GameObject m_addballIndicator;
		public GameObject m_lineBombIndicator;
		public GameObject m_powerBallIndicator;
		public GameObject m_reflectBallIndicator;
		[Header("Ready Group")]
		public Transform m_readyGroup;
		public Button m_skillButton;
		public Button m_addBallButton;
		public Button m_lineBombButton;
		public Button m_powerBallButton;
		public Button m_reflectBallButton;
		public Button m_shopButton;
		[Header("In Progress Group")]
		public Transform m_inProgressGroup;
		public Button m_recoveryButton;
		public Button m_resetButton;
		public Button m_speedUpButton;
		/// <summary>
		/// Taken from Arguments[0] in OnOpen and passed to every item Consume call.
		/// </summary>
		protected int m_level = 0;
		private PBrick.LevelData.Mode m_mode;
		/// <summary>
		/// -1 means no rating step has been reached yet. OnUpdatePlayRating compares against it so
		/// that the VFX are only toggled when the step changes.
		/// </summary>
		private int m_rating = -1;
		/// <summary>
		/// The last score jump tween, kept so the next update can kill it before starting a new
		/// one.
		/// </summary>
		Sequence m_scoreTextSequence;
		ControlPanelState m_controlPanelState = ControlPanelState.None;
		/// <summary>
		/// Mirrors the last ActivateWarning call. OnUpdateScore uses it to drop the banner once the
		/// board stops warning.
		/// </summary>
		bool m_isWarning = false;
		protected override void Start() {
			base.Start();
			// Hands the board-anchor rect to the play board once, at Start.
			m_playBoard.UpdateScaleAndPosition(m_playBoardRect);
		}

		void UpdateAssetInfo() {
			if(m_gamePointsText) {
				// "n0" adds group separators and no decimals; for example 12345 becomes "12,345"
				// under an English culture. Also runs on every UpdateAssets message.
				m_gamePointsText.text = string.Format("{0:n0}", PlayerManager.GamePoints);
			}
		}

		/// <summary>
		/// Places the three rating markers along the bar in proportion to each step's threshold
		/// over the Step3 threshold.
		/// </summary>
		void InitRatingIndicators() {
			if(PBrick.LevelData.Mode.Stage == m_mode) {
				RectTransform progressBar = m_ratingProgressBar.gameObject.GetComponent<RectTransform>();
				// The bar's centre is taken as x = 0, so the left edge is minus half the width.
				// With a width of 400 and a threshold ratio of 0.25, the marker lands at -200 +
				// 100 = -100.
				float sliderWidth = progressBar.sizeDelta.x;
				float leftEdge = -sliderWidth * 0.5f;
				float maxRatingValue = SystemBehaviour<Configure>.Instance.GetPlayRatingValue(PlayRating.Step3);
				for(int i = 0; i < 3; ++i) {
					if(m_ratingIndicators[i]) {
						float value = sliderWidth * SystemBehaviour<Configure>.Instance.GetPlayRatingValue((PlayRating)i) / maxRatingValue;
						m_ratingIndicators[i].localPosition = new Vector2(leftEdge + value, 0.0f);
					}
					if(m_ratingIndicatorVfxs[i]) {
						m_ratingIndicatorVfxs[i].SetActive(false);
					}
				}
			}
			else {
				// Other modes have no rating bar, so they only switch the VFX off.
				for(int i = 0; i < 3; ++i) {
					if(m_ratingIndicatorVfxs[i]) {
						m_ratingIndicatorVfxs[i].SetActive(false);
					}
				}
			}
		}

		void ResetItemIndicators() {
			for(int i = 0; i < m_itemIndicators.Length; ++i) {
				m_itemIndicators[i].SetActive(false);
			}
		}
		
		void ActivateLineBombIndicator() {
			// Shown only while the player can consume a line bomb; OnStartPhase uses it when the
			// board is warning.
			m_lineBombIndicator.SetActive(PlayerManager.IsConsumable(m_lineBombItemInfo.Item));
		}
		
		/// <summary>
		/// Gathers every hint whose item the player can use and shows one of them at random, so at
		/// most one hint appears. It does not hide the others, so callers run ResetItemIndicators
		/// first.
		/// </summary>
		void ActivateGenericItemIndicator() {
			List<GameObject> indicators = new List<GameObject>();

			// The bomb hint is offered only on phase 1.
			if(1 == m_playBoard.Phase && PlayerManager.IsConsumable(m_bombItemInfo.Item)) {
				indicators.Add(m_bombIndicator);
			}
			if(PlayerManager.IsConsumable(m_addballItemInfo.Item)) {
				indicators.Add(m_addballIndicator);
			}
			if(PlayerManager.IsConsumable(m_powerBallItemInfo.Item)) {
				indicators.Add(m_powerBallIndicator);
			}
			if(PlayerManager.IsConsumable(m_reflectBallItemInfo.Item)) {
				indicators.Add(m_reflectBallIndicator);
			}

			if(0 < indicators.Count) {
				GameObject activeOne = indicators[UnityEngine.Random.Range(0, indicators.Count)];
				activeOne.SetActive(true);
			}
		}

		void ActivateAdReward(bool active) {
			// The offer appears only once the player's last level is 10 or more; otherwise the
			// call hides the offer like a false argument.
			if(active && 10 <= PlayerManager.GetLastLevel()) {
				string itemId = m_rewardItems[UnityEngine.Random.Range(0, m_rewardItems.Length)];
				Data.Item itemData = SystemBehaviour<TableManager>.Instance.GetInstance<Data.ItemTable>().Find<Data.Item>(itemId);
				m_adRewardItemInfo.SetItem(itemData);

				m_adRewardItemInfo.gameObject.SetActive(true);
				// Pops in from scale zero over 0.5 s.
				m_adRewardItemInfo.transform.localScale = Vector3.zero;
				m_adRewardItemInfo.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

				// Restores the anchor and icon, which an earlier collection animation may have
				// shrunk or moved toward an item slot.
				m_adRewardDefaultAnchor.localScale = Vector3.one;

				m_adRewardIcon.transform.localPosition = Vector3.zero;
				m_adRewardIcon.transform.localScale = Vector3.one;
			}
			else {
				// Hides only an offer that is showing, and deactivates it when the 0.5 s shrink
				// ends.
				if(m_adRewardItemInfo.gameObject.activeSelf) {
					m_adRewardItemInfo.transform.DOScale(0.0f, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
						m_adRewardItemInfo.gameObject.SetActive(false);
					});
				}
			}
		}

		void ActivateSpeedUp(bool active) {
			if(m_speedUpButton) {
				// The button is the inverse of the flag. In OnStartPhase this runs after
				// SetControlPanelState(Ready), so it leaves the speed-up button interactable
				// there.
				m_speedUpButton.SetInteractable(!active);
			}
		}

		void ActivateWarning(bool active) {
			m_isWarning = active;
			
			if(active) {
				SoundManager.Instance.PlayUISfx(m_warningSfxClip);
				// A hide still running is dropped, so its end does not deactivate the warning.
				m_warningCanvas.DOKill();
				m_warningCanvas.transform.DOKill();
				m_warningCanvas.gameObject.SetActive(true);
				// Fades in over 0.3 s while shrinking from three times size to normal over 0.5 s.
				m_warningCanvas.alpha = 0.0f;
				m_warningCanvas.DOFade(1.0f, 0.3f);
				m_warningCanvas.transform.localScale = Vector3.one * 3.0f;
				m_warningCanvas.transform.DOScale(Vector3.one, 0.5f);
			}
			else {
				if(m_warningCanvas.gameObject.activeSelf) {
					m_warningCanvas.DOFade(0.0f, 0.5f);
					// The scale tween back to one also acts as the 0.5 s timer; its completion
					// deactivates the banner.
					m_warningCanvas.transform.DOScale(Vector3.one, 0.5f).OnComplete(() => {
						m_warningCanvas.gameObject.SetActive(false);
					});
				}
			}
		}

		/// <summary>
		/// Opens or closes a group by tweening its Y scale over 0.25 s. A null group is ignored. A
		/// closing group is deactivated only when its tween finishes.
		/// </summary>
		void ActivateControlGroup(Transform t, bool isActive) {
			if(null == t) {
				return;
			}

			if(isActive) {
				t.gameObject.SetActive(true);
				t.DOScaleY(1.0f, 0.25f).SetEase(Ease.OutQuad);
			}
			else {
				t.DOScaleY(0.0f, 0.25f).SetEase(Ease.InQuad).OnComplete(() => {
					t.gameObject.SetActive(false);
				});
			}
		}
		void SetControlPanelState(ControlPanelState state) {
			Log.Trace("Control panel state: {0}", state);
			m_controlPanelState = state;
			// Killing with complete set to true finishes a pending close at once, including its
			// OnComplete deactivation. That happens before the new state reactivates a group, so a
			// late close cannot hide a group that was just reopened.
			DOTween.Kill(m_readyGroup, true);
			DOTween.Kill(m_inProgressGroup, true);
			ActivateControlGroup(m_readyGroup, ControlPanelState.Ready == m_controlPanelState);
			ActivateControlGroup(m_inProgressGroup, ControlPanelState.InProgress == m_controlPanelState);

			if(ControlPanelState.None == m_controlPanelState) {
				if(m_shopButton) {
					m_shopButton.SetInteractable(false);
				}
			}
			else if(ControlPanelState.Ready == m_controlPanelState) {
				if(m_addBallButton) {
					m_addBallButton.SetInteractable(true);
				}
				if(m_skillButton) {
					m_skillButton.SetInteractable(true);
				}
				if(m_lineBombButton) {
					// The line bomb is unavailable in Ball100 mode.
					m_lineBombButton.SetInteractable(PBrick.LevelData.Mode.Ball100 != m_mode);
				}
				if(m_powerBallButton) {
					m_powerBallButton.SetInteractable(true);
				}
				if(m_reflectBallButton) {
					m_reflectBallButton.SetInteractable(true);
				}
				if(m_shopButton) {
					m_shopButton.SetInteractable(true);
				}
				if(m_resetButton) {
					m_resetButton.SetInteractable(false);
				}
				if(m_recoveryButton) {
					m_recoveryButton.SetInteractable(false);
				}
				if(m_speedUpButton) {
					m_speedUpButton.SetInteractable(false);
				}
			}
			else if(ControlPanelState.InProgress == m_controlPanelState) {
				if(m_addBallButton) {
					m_addBallButton.SetInteractable(false);
				}
				if(m_skillButton) {
					m_skillButton.SetInteractable(false);
				}
				if(m_lineBombButton) {
					m_lineBombButton.SetInteractable(false);
				}
				if(m_powerBallButton) {
					m_powerBallButton.SetInteractable(false);
				}
				if(m_reflectBallButton) {
					m_reflectBallButton.SetInteractable(false);
				}
				if(m_shopButton) {
					m_shopButton.SetInteractable(false);
				}
				if(m_resetButton) {
					m_resetButton.SetInteractable(true);
				}
				if(m_recoveryButton) {
					m_recoveryButton.SetInteractable(true);
				}
				if(m_speedUpButton) {
					m_speedUpButton.SetInteractable(true);
				}
			}
		}

		// UI virtual
		protected override void OnOpen() {
			base.OnOpen();

			// Arguments[0] holds the level and Arguments[1] holds the mode name.
			m_level = System.Convert.ToInt32(Arguments[0]);

			EventMessenger.AddListener(Message.UpdateAssets, UpdateAssetInfo);
			EventMessenger.AddListener(Message.PrepareToPlay, OnPrepareToPlay);
			EventMessenger.AddListener(Message.StartPlay, OnStartPlay);
			EventMessenger.AddListener(Message.LaunchCompleted, OnLaunchCompleted);
			EventMessenger.AddListener(Message.ScrollDown, UpdateRemainedRows);
			EventMessenger.AddListener(Message.ReplayLevel, OnReplayLevel);
			// Parsed case-insensitively; Enum.Parse throws on a name that matches no mode. The
			// mode must be set before the mode-dependent steps below.
			m_mode = (PBrick.LevelData.Mode)System.Enum.Parse(typeof(PBrick.LevelData.Mode), Arguments[1] as string, true);
			EventMessenger.AddListener(Message.StartPhase, OnStartPhase);
			EventMessenger.AddListener(Message.EndPhase, OnEndPhase);
			EventMessenger.AddListener(Message.StartAiming, OnStartAiming);
			EventMessenger.AddListener(Message.LaunchTheBall, OnLaunchTheBall);
			EventMessenger.AddListener(Message.SpeedUp, OnSpeedUp);
			
			for(int i = 0; i < 4; ++i) {
				if(m_modesRoot[i]) {
					m_modesRoot[i].gameObject.SetActive(i == (int)m_mode);
				}
			}

			// The cool timer runs only outside Ball100, matching the early return in OnLineBomb.
			m_lineBombButton.GetComponent<ButtonCoolTimer>().enabled = PBrick.LevelData.Mode.Ball100 != m_mode;
			m_scoreTextSequence = null;
			UpdateAssetInfo();
			InitRatingIndicators();
			m_adRewardItemInfo.gameObject.SetActive(false);
			ResetItemIndicators();
			ActivateSpeedUp(false);
			ActivateWarning(false);
			ShowGuideHelper(false);

			if(m_progressiveScore) {
				m_progressiveScore.InitValue(0);
			}
		}
		// UI virtual
		protected override void OnClose() {
			// Removes each listener that OnOpen added; any new subscription there needs a matching
			// removal here.
			EventMessenger.RemoveListener(Message.SpeedUp, OnSpeedUp);
			EventMessenger.RemoveListener(Message.StartAiming, OnStartAiming);
			EventMessenger.RemoveListener(Message.LaunchTheBall, OnLaunchTheBall);
			EventMessenger.RemoveListener(Message.EndPhase, OnEndPhase);
			EventMessenger.RemoveListener(Message.StartPhase, OnStartPhase);
			EventMessenger.RemoveListener(Message.LaunchCompleted, OnLaunchCompleted);
			EventMessenger.RemoveListener(Message.ScrollDown, UpdateRemainedRows);
			EventMessenger.RemoveListener(Message.ReplayLevel, OnReplayLevel);
			EventMessenger.RemoveListener(Message.StartPlay, OnStartPlay);
			EventMessenger.RemoveListener(Message.PrepareToPlay, OnPrepareToPlay);
			EventMessenger.RemoveListener(Message.UpdateAssets, UpdateAssetInfo);

			base.OnClose();
		}
		// Override back button. default behaviour is that close self
		public override bool Back() {
			// The check keeps repeated back presses from opening Pause more than once; IsPlaying
			// is passed on as its argument.
			if(!UIManager.Instance.IsOpen("Pause")) {
				UIManager.Instance.Open("Pause", m_playBoard.IsPlaying);
			}
			
			// don't process default behaviour
			return true;
		}

		// button events
		public void OnPrepareToPlay() {
			ShowGuideHelper(false);
			SetControlPanelState(ControlPanelState.Ready);
		}
		private void UpdateRemainedRows() {
			// Only Stage mode shows this label. Once the rows reach zero the label hides, and
			// later ScrollDown messages skip it until the next OnStartPlay.
			if(m_lineLabel.gameObject.activeSelf) {
				int remainedRows = m_playBoard.GetRemainedRows();
				if(remainedRows <= 0) {
					m_lineLabel.gameObject.SetActive(false);
				}
				else {
					m_lineLabel.text = TextTable.FormattedLocalize("remaining_row", remainedRows);
				}
			}
		}
		public void OnStartPlay() {
			string modeName = m_mode.ToString().ToLower();
			if(PBrick.LevelData.Mode.Stage == m_mode) {
				// Each mode sets its own title and side labels. Only Stage shows the rating bar,
				// and it resets m_rating so the star VFX start over.
				m_titleLabel.text = TextTable.FormattedLocalize("stage_formated", m_playBoard.LevelData.m_levelIndex);
				m_lineLabel.gameObject.SetActive(true);
				UpdateRemainedRows();
				m_ratingProgressBar.gameObject.SetActive(true);
				m_ratingProgressBar.InitValue(0.0f);
				m_rating = -1;
			}
			else if(PBrick.LevelData.Mode.Classic == m_mode) {
				m_titleLabel.text = TextTable.FormattedLocalize("level_format", 1);
				m_lineLabel.gameObject.SetActive(false);
				m_bestClassicLevelLabel.text = TextTable.FormattedLocalize("best_level_format", PlayerManager.GetBestLevel(modeName));
				m_bestClassicScoreLabel.text = TextTable.FormattedLocalize("best_score_format", PlayerManager.GetBestScore(modeName));
				m_ratingProgressBar.gameObject.SetActive(false);
			}
			else if(PBrick.LevelData.Mode.Ball100 == m_mode) {
				m_titleLabel.text = TextTable.FormattedLocalize("best_score_format", PlayerManager.GetBestScore(m_mode.ToString().ToLower()));
				m_lineLabel.gameObject.SetActive(false);
				m_best100BallScoreLabel.text = TextTable.FormattedLocalize("cumulative_score_format", PlayerManager.GetCumulativeScore(m_mode.ToString().ToLower()));
				m_ratingProgressBar.gameObject.SetActive(false);
			}
			// Deactivating the canvas first makes the next ActivateWarning(false) skip its
			// fade-out, so the banner disappears at once while m_isWarning is still cleared.
			m_warningCanvas.gameObject.SetActive(false);
			ActivateWarning(false);
			ActivateSpeedUp(false);
		}
		public void OnReplayLevel() {
			ActivateWarning(false);
			ActivateSpeedUp(false);
		}
		private void OnSpeedUp() {
			ActivateSpeedUp(true);
		}
		public void OnUpdateScore(int totalScore, int additionalScore, int combo) {
			if(!m_progressiveScore) {
				return;
			}

			// Counts up to the new total over 0.5 s.
			m_progressiveScore.SetValue(totalScore, 0.5f);
			
			// The position is reset and the old jump killed without completing it, so repeated
			// updates cannot stack offsets. The text jumps up when points were added and dips down
			// otherwise.
			m_progressiveScore.transform.localPosition = Vector3.zero;
			if(null != m_scoreTextSequence) {
				m_scoreTextSequence.Kill(false);
			}
			if(0 < additionalScore) {
				m_scoreTextSequence = m_progressiveScore.transform.DOLocalJump(Vector3.zero, 5.0f, 1, 0.25f, false);
			}
			else {
				m_scoreTextSequence = m_progressiveScore.transform.DOLocalJump(Vector3.zero, -5.0f, 1, 0.25f, false);
			}

			// Drops the warning as soon as the board no longer reports one, without waiting for
			// the next phase.
			if(m_isWarning && !m_playBoard.IsWarning()) {
				ActivateWarning(false);
			}
		}
		public void InitPlayRating() {
			if(PBrick.LevelData.Mode.Stage == m_mode) {
				m_rating = -1;
				m_ratingProgressBar.InitValue(0.0f);
				for(int i = 0; i < 3; ++i) {
					m_ratingIndicatorVfxs[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// Shows rating VFX 0 through the rating index and hides the rest. For example, rating 1
		/// turns on 0 and 1 and turns off 2, while rating -1 turns all of them off.
		/// </summary>
		public void OnUpdatePlayRating(float ratingProgress, int rating) {
			if(PBrick.LevelData.Mode.Stage == m_mode) {
				m_ratingProgressBar.SetValue(ratingProgress, 0.5f);

				// A progress of zero or less hides every VFX and leaves m_rating unchanged.
				if(ratingProgress <= 0.0f) {
					for(int i = 0; i < m_ratingIndicatorVfxs.Length; ++i) {
						if(m_ratingIndicatorVfxs[i] && m_ratingIndicatorVfxs[i].activeSelf) {
							m_ratingIndicatorVfxs[i].SetActive(false);
						}
					}
				}
				else {
					if(m_rating != rating) {
						int i = 0;
						// activate until rating
						for(; i <= rating; ++i) {
							if(m_ratingIndicatorVfxs[i] && !m_ratingIndicatorVfxs[i].activeSelf) {
								m_ratingIndicatorVfxs[i].SetActive(true);
							}
						}
						// deactivate rest
						for(; i < m_ratingIndicatorVfxs.Length; ++i) {
							if(m_ratingIndicatorVfxs[i] && m_ratingIndicatorVfxs[i].activeSelf) {
								m_ratingIndicatorVfxs[i].SetActive(false);
							}
						}

						m_rating = rating;
					}				
				}
			}
		}
		private void OnStartPhase() {
			// When an ad is ready, Stage offers the reward on phase 1 and every 20th phase (20, 40
			// and so on), and Classic offers it on every 20th phase. Ball100 never offers it.
			if(SystemBehaviour<ADManager>.Instance.IsReadyToRewardAdvertising()) {
				if(PBrick.LevelData.Mode.Stage == m_mode) {
					if(1 == m_playBoard.Phase || 0 == m_playBoard.Phase % 20) {
						ActivateAdReward(true);
					}
				}
				else if(PBrick.LevelData.Mode.Classic == m_mode) {
					if(0 == m_playBoard.Phase % 20) {
						ActivateAdReward(true);
					}
				}
			}
			
			m_addBallButton.SetInteractable(true);
			SetControlPanelState(ControlPanelState.Ready);
			ActivateSpeedUp(false);
			ResetItemIndicators();
			// A warning phase shows only the line bomb hint; otherwise one random hint from the
			// other items is shown.
			if(m_playBoard.IsWarning()) {
				ActivateWarning(true);
				ActivateLineBombIndicator();
			}
			else {
				ActivateWarning(false);
				ActivateGenericItemIndicator();
			}
			
			// The guide appears only in Stage levels 1 to 5.
			ShowGuideHelper(PBrick.LevelData.Mode.Stage == m_mode && 5 >= m_playBoard.LevelData.m_levelIndex);
			if(PBrick.LevelData.Mode.Classic == m_mode) {
				// Classic mode shows the phase number as its level.
				m_titleLabel.text = TextTable.FormattedLocalize("level_format", m_playBoard.Phase);
			}
		}
		void OnLaunchCompleted() {
			// Only reset is disabled here; recovery and speed-up stay as InProgress left them.
			m_resetButton.SetInteractable(false);
		}
		void OnEndPhase() {
			ActivateWarning(false);
		}
		void OnStartAiming() {
			// Aiming withdraws the ad offer and the guide.
			ActivateAdReward(false);
			ShowGuideHelper(false);
		}
		void OnLaunchTheBall() {
			SetControlPanelState(ControlPanelState.InProgress);
		}
		/// <summary>
		/// Result Success
		/// </summary>
		public void OnResultSuccess() {
			// Both results end the same way: no warning, speed-up reset, and both control groups
			// hidden.
			ActivateWarning(false);
			ActivateSpeedUp(false);
			SetControlPanelState(ControlPanelState.None);
		}
		/// <summary>
		/// Result Failed
		/// </summary>
		public void OnResultFailed() {
			ActivateWarning(false);
			ActivateSpeedUp(false);
			SetControlPanelState(ControlPanelState.None);
		}
		/// <summary>
		/// Pause call by button
		/// </summary>
		public void OnPause() {
			// send pause message
			EventMessenger.Broadcast(Message.Pause, MessengerMode.DONT_REQUIRE_LISTENER);
			
			// Open pause UI
			UIManager.Instance.Open("Pause", m_playBoard.IsPlaying);
		}
		/// <summary>
		/// Shop call by button
		/// </summary>
		public void OnShop() {
			// Open Shopping UI
			UIManager.Instance.Open("Shop");
		}

		public void ShowGuideHelper(bool visible) {
			if(visible) {
				m_guideHelper1.SetActive(true);
				m_guideHelper1.transform.localScale = Vector3.zero;
				// Bounces in from scale zero over 0.5 s.
				m_guideHelper1.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
			}
			else {
				m_guideHelper1.SetActive(false);
			}
		}

		public void OnAdsRewardItem() {
			if(!SystemBehaviour<ADManager>.Instance.IsReadyToRewardAdvertising()) {
				UIManager.Instance.Open<UINoti>("Noti", "ad_not_ready");
				return;
			}
			
			// Kept in a local variable so the callback grants the item that was on offer when the
			// button was pressed.
			Data.Item itemData = m_adRewardItemInfo.Item;
			if(null == itemData || !m_adRewardItemInfo.gameObject.activeSelf) {
				// too fast
				return;
			}

			// On success one of the item is granted and saved, then the reward message opens; a
			// failed ad withdraws the offer.
			SystemBehaviour<ADManager>.Instance.ShowRewardAds((bool result) => {
				if(result) {
					Data.Reward rewardData = new Data.Reward(Data.RewardType.Item, itemData.m_id, 1);
					PlayerManager.AddReward(rewardData);
					PlayerManager.Save();
					
					UIRewardMessage rewardMsg = UIManager.Instance.Open<UIRewardMessage>("RewardMessage", rewardData);
					rewardMsg.OnClosedCallback = delegate() {		
						// After the message closes, the icon flies to the slot holding the same
						// item. When no slot matches, only the reward sound plays and the offer
						// stays as it is.
						ItemInstanceInfo itemInfoInAnchor = null;
						if(m_bombItemInfo.Item.m_id == itemData.m_id) {
							itemInfoInAnchor = m_bombItemInfo;
						}
						else if(m_addballItemInfo.Item.m_id == itemData.m_id) {
							itemInfoInAnchor = m_addballItemInfo;
						}
						else if(m_reflectBallItemInfo.Item.m_id == itemData.m_id) {
							itemInfoInAnchor = m_reflectBallItemInfo;
						}
						else if(m_powerBallItemInfo.Item.m_id == itemData.m_id) {
							itemInfoInAnchor = m_powerBallItemInfo;
						}

						if(itemInfoInAnchor) {
							m_adRewardDefaultAnchor.DOScale(0.0f, 0.25f).SetEase(Ease.InBack);
							// Flight time grows with distance: 5 world units gives 0.25 + 0.5 =
							// 0.75 s.
							float moveTime = 0.25f + Vector3.Distance(m_adRewardIcon.transform.position, itemInfoInAnchor.transform.position) * 0.1f;
							m_adRewardIcon.transform.DOScale(0.0f, moveTime).SetEase(Ease.InBack);
							m_adRewardIcon.transform.DOMove(itemInfoInAnchor.transform.position, moveTime).SetEase(Ease.InBack).OnComplete(() => {
								SoundManager.Instance.PlayUISfx("collect");
								m_adRewardItemInfo.gameObject.SetActive(false);
							});
						}
						SoundManager.Instance.PlayUISfx(m_adRewardClip);
					};
				}
				else {
					ActivateAdReward(false);
				}
			});
		}
		
		/// <summary>
		/// Recovery call by button
		/// </summary>
		public void OnRecovery() {
			// Works only while balls are out. All three in-progress buttons are disabled before
			// the Launcher call.
			if(ControlPanelState.InProgress != m_controlPanelState) {
				return;
			}
			
			// don't press during bomb fx is on
			if(m_recoveryButton) {
				m_recoveryButton.SetInteractable(false);
			}
			if(m_resetButton) {
				m_resetButton.SetInteractable(false);
			}
			if(m_speedUpButton) {
				m_speedUpButton.SetInteractable(false);
			}
			
			Launcher.Instance.Recovery(false);
		}
		/// <summary>
		/// Speed up call by button
		/// </summary>
		public void OnActivateSpeedUp() {
			// Works only while InProgress, and locks the button so it is used once.
			if(ControlPanelState.InProgress != m_controlPanelState) {
				return;
			}
			
			if(m_speedUpButton) {
				m_speedUpButton.SetInteractable(false);
			}
			
			Launcher.Instance.SpeedUp();
		}
		/// <summary>
		/// Bomb call by button
		/// </summary>
		public void OnBomb() {
			// Items are used only in Ready. A failed Consume changes nothing; a successful one
			// clears the hints before the board acts.
			if(ControlPanelState.Ready != m_controlPanelState) {
				return;
			}
			
			if(m_bombItemInfo.Consume(m_mode, m_level, true)) {
				ResetItemIndicators();
				m_playBoard.Bomb();
			}
		}
		/// <summary>
		/// Add ball call by button
		/// </summary>
		public void OnAddBall() {
			if(ControlPanelState.Ready != m_controlPanelState) {
				return;
			}

			if(m_addballItemInfo.Consume(m_mode, m_level, true)) {
				ResetItemIndicators();
				// Add ball stays disabled until a later state change re-enables it.
				m_addBallButton.SetInteractable(false);
				m_playBoard.AddTemporaryBall();
			}
		}
		/// <summary>
		/// Line bomb call by button
		/// </summary>
		public void OnLineBomb() {
			// The Ball100 guard comes before the state check, so the button does nothing in that
			// mode.
			if(PBrick.LevelData.Mode.Ball100 == m_mode) {
				return;
			}
			if(ControlPanelState.Ready != m_controlPanelState) {
				return;
			}
			if(m_lineBombItemInfo.Consume(m_mode, m_level, true)) {
				ResetItemIndicators();
				m_playBoard.DestroyLastLine();
				m_lineBombButton.SetInteractable(false);
			}
		}
		/// <summary>
		/// Power ball call by button
		/// </summary>
		public void OnPowerBall() {
			if(ControlPanelState.Ready != m_controlPanelState) {
				return;
			}
			if(m_powerBallItemInfo.Consume(m_mode, m_level, true)) {
				ResetItemIndicators();
				// ResetItemIndicators has just hidden every hint, so this shows the add-ball hint
				// exactly when add ball can still be used.
				m_addballIndicator.SetActive(!m_addballIndicator.activeSelf && PlayerManager.IsConsumable(m_addballItemInfo.Item));
				// Power ball and reflect ball exclude each other: using either disables both.
				m_powerBallButton.SetInteractable(false);
				m_reflectBallButton.SetInteractable(false);
				Launcher.Instance.SetBallAbility(Ball.Ability.PowerUp);
			}
		}
		/// <summary>
		/// Reflect ball call by button
		/// </summary>
		public void OnReflectBall() {
			if(ControlPanelState.Ready != m_controlPanelState) {
				return;
			}
			if(m_reflectBallItemInfo.Consume(m_mode, m_level, true)) {
				ResetItemIndicators();
				m_addballIndicator.SetActive(!m_addballIndicator.activeSelf && PlayerManager.IsConsumable(m_addballItemInfo.Item));
				m_reflectBallButton.SetInteractable(false);
				m_powerBallButton.SetInteractable(false);
				Launcher.Instance.SetBallAbility(Ball.Ability.Reflect);
			}
		}

		/// <summary>
		/// Reset call by drag
		/// </summary>
		public void OnReset() {
			// Allowed only while InProgress and while the recovery button is still interactable,
			// which rules out a reset after recovery was pressed.
			if(ControlPanelState.InProgress != m_controlPanelState) {
				return;
			}
			if(m_recoveryButton && !m_recoveryButton.interactable) {
				return;
			}
			
			if(m_resetItemInfo.Consume(m_mode, m_level, false)) {
				// don't press during bomb fx is on
				m_recoveryButton.SetInteractable(false);
				m_resetButton.SetInteractable(false);
				m_speedUpButton.SetInteractable(false);
				m_playBoard.ResetPhase();
				if(m_resetItemInfo) {
					// Refreshes the reset item's display after it was consumed.
					m_resetItemInfo.UpdateData();
				}
			}
			else {
				// A failed consume opens a notice instead of resetting.
				UIManager.Instance.Open<UINoti>("Noti", "not_enough_money");
			}
		}
	}
}
