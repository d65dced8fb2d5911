/*
 * Base for a play-mode subscene, a state machine that steps through prepare, ready, start, play
 * and end. OnActive reads the level and mode from args, hooks the result, replay and next-level
 * messages, and enters prepare. Prepare loads the level and hands row building and checking to the
 * board through the abstract BuildRowData and VerifyRowData. Timed updates move prepare to ready,
 * ready to start and start to play. Success or failure messages lead to end and ShowResult, and
 * OnInactive removes the listeners and destroys the level.
 */
using UnityEngine;
using UnityEngine.UI;
using NorlaZa.AlviRix.PBrick;
using DORRATO;
using DORRATO.UI;
using DORRATO.Sys;
using DORRATO.Sound;
using DORRATO.Generic;
using System;

namespace BBreaker
{
    public abstract class PlaySubscene : Subscene
    {
        /// <summary>
        /// STATE_READY and STATE_START are also sent to the board, in OnEnterStart and OnEnterPlay.
        /// </summary>
        public const string STATE_PREPARE = "prepare";
        public const string STATE_READY = "ready";
        public const string STATE_START = "start";
        public const string STATE_PLAY = "play";
        public const string STATE_END = "end";

		public int CurrentLevel{ get; set; }
		public string Mode{ get; set; }
		public bool IsPlaying{ get; protected set; }

		public UnityEngine.AudioClip m_startSfxClip;

        public NorlaZa.AlviRix.PBrick.LevelData.Mode m_playMode;

        public UnityEngine.RectTransform m_boardRectTransform;
		public BrickPlayBoard m_playBoard;

		protected UIPlay m_playHud = null;

		protected LevelData.Mode m_mode;
        protected LevelData m_levelData = null;
        protected Level m_level = null;
        protected int m_score = 0;

		/// <summary>
		/// Continues taken through the Continue dialog in one run; passed to the dialog and reset
		/// in OnEnterStart.
		/// </summary>
		protected int m_continueCount = 0;

		/// <summary>
		/// When false, a failure goes straight to the result without the Continue dialog.
		/// </summary>
		public bool m_enableRemove3Line = true;
		
        protected override void PreInitialize()
        {
            base.PreInitialize();

            // Registers each state with its update, enter and leave handlers; every handler is
            // virtual so subclasses can extend it.
            AddState(STATE_PREPARE, OnUpdatePrepare, OnEnterPrepare, OnLeavePrepare);
            AddState(STATE_READY, OnUpdateReady, OnEnterReady, OnLeaveReady);
            AddState(STATE_START, OnUpdateStart, OnEnterStart, OnLeaveStart);
            AddState(STATE_PLAY, OnUpdatePlay, OnEnterPlay, OnLeavePlay);
            AddState(STATE_END, OnUpdateEnd, OnEnterEnd, OnLeaveEnd);
        }

		public override void OnActive (object[] args = null)
		{
			base.OnActive (args);

            // args[0] is the level and args[1] the mode name; both must be present or this throws.
            // The mode is lowercased here, but m_mode is parsed below without regard to case.
            CurrentLevel = Convert.ToInt32 (args [0]);
			Mode = (args [1] as string).ToLower ();

			Log.Trace ("Activate level - " + CurrentLevel);

			// m_playHud is taken from the HUD opened by Subscene.OnActive when that HUD is a
			// UIPlay, and the board is then handed to it.
			if (m_uiHud && m_uiHud is UIPlay) {
                m_playHud = m_uiHud as UIPlay;
            }
            m_playHud.m_playBoard = m_playBoard;
            // OnInactive removes these same four handlers.
            EventMessenger.AddListener(Message.ResultSuccess, OnClearLevel);
            EventMessenger.AddListener(Message.ResultFailed, OnFailedLevel);
            EventMessenger.AddListener(Message.ReplayLevel, OnReplayLevel);
            EventMessenger.AddListener(Message.NextLevel, OnNextLevel);
		    m_score = 0;
            // Entering prepare loads the level at once and reports a stored game's score. It runs
            // before m_mode is parsed, so OnEnterPrepare overrides must not read it.
            SetState(STATE_PREPARE);
            
			m_mode = (LevelData.Mode)Enum.Parse(typeof(LevelData.Mode), args[1] as string, true);
			// Scrolling is turned off only in Ball100 mode.
			m_playBoard.EnableScroll = (LevelData.Mode.Ball100 != m_mode);
		}

        public override void OnInactive()
        {
            m_levelData = null;

            if (m_level != null)
            {
                m_level.Destroy();
                m_level = null;
            }

            m_playBoard.gameObject.SetActive(false);

            EventMessenger.RemoveListener(Message.NextLevel, OnNextLevel);
            EventMessenger.RemoveListener(Message.ReplayLevel, OnReplayLevel);
            EventMessenger.RemoveListener(Message.ResultFailed, OnFailedLevel);
            EventMessenger.RemoveListener(Message.ResultSuccess, OnClearLevel);

            base.OnInactive();
        }

		protected virtual void OnApplicationPause(bool pauseStatus)
		{

		}

        /// <summary>
        /// Loads data for the inspector-set m_playMode, not the parsed m_mode. Any previous level
        /// instance is destroyed before the new one is made, so replay and next level leave no old
        /// level behind. Always returns true.
        /// </summary>
        protected virtual bool LoadLevel(int level)
        {
            m_levelData = LevelManager.Instance.LoadLevel(m_playMode, level);
            if (m_level != null)
            {
                m_level.Destroy();
            }
            m_level = InstantiateLevel(m_levelData);

            return true;
        }

        /// <summary>
        /// The base builds from m_levelData, which LoadLevel assigns just before this call.
        /// </summary>
        protected virtual NorlaZa.AlviRix.PBrick.Level InstantiateLevel(LevelData levelData)
        {
            return m_levelData.Instantiate();
        }

        /// <summary>
        /// Board callback: stores the new total and forwards the total, the gain and the combo
        /// count to the HUD.
        /// </summary>
        protected virtual void OnUpdateScore(int totalScore, int additionalScore, int comboCount)
        {
            m_score = totalScore;
			m_playHud.OnUpdateScore (m_score, additionalScore, comboCount);
        }

		/// <summary>
		/// Supplies a row to the board, which receives it in OnEnterPrepare; StagePlaySubscene
		/// returns null past the last row.
		/// </summary>
		protected abstract Level.Row BuildRowData (int row);

		protected abstract void VerifyRowData (Level.Row row);

		/// <summary>
		/// The base saves the player; overrides make their updates first and call this last, so the
		/// save includes those updates.
		/// </summary>
		protected virtual void ShowResult (bool isClear)
		{
			PlayerManager.Save ();
		}

		/// <summary>
		/// Order: HUD success, then the end state, then ShowResult.
		/// </summary>
		private void OnClearLevel()
		{
			m_playHud.OnResultSuccess ();
			SetState (STATE_END);

			ShowResult (true);
		}

		/// <summary>
		/// With continues enabled, the Continue dialog decides the outcome. Closing it records the
		/// failure and ends play. Removing three lines raises the continue count and clears lines
		/// on the board, with no change of state. Without continues, the failure is recorded at
		/// once.
		/// </summary>
		private void OnFailedLevel ()
		{
			if (m_enableRemove3Line) {
				var uiContinue = SingletonBehaviour<UIManager>.Instance.Open<UIContinue> ("Continue", m_continueCount, Mode, CurrentLevel);
				uiContinue.OnClosedCallback = () => {
					ShowResult (false);
					m_playHud.OnResultFailed ();
					SetState (STATE_END);
				};
				uiContinue.OnRemove3LineCallback = () => {
					m_continueCount++;
					m_playBoard.Remove3Lines ();
				};
			} else {
				ShowResult (false);
				m_playHud.OnResultFailed ();
				SetState (STATE_END);
			}
		}

		/// <summary>
		/// Stops and empties the board before prepare reloads CurrentLevel.
		/// </summary>
		protected virtual void OnReplayLevel ()
		{
			m_playBoard.Inactivate ();
			m_playBoard.ClearBoard ();

			SetState (STATE_PREPARE);
		}

		/// <summary>
		/// Re-enters prepare for CurrentLevel; subclasses advance the level before calling this.
		/// </summary>
		protected virtual void OnNextLevel ()
		{
			SetState (STATE_PREPARE);
		}

        /// <summary>
        /// Marks play active, announces PrepareToPlay, loads the level and sets the board's
        /// callbacks before Prepare is called.
        /// </summary>
        protected virtual void OnEnterPrepare()
        {
			IsPlaying = true;

			EventMessenger.Broadcast (Message.PrepareToPlay, MessengerMode.DONT_REQUIRE_LISTENER);

            LoadLevel(CurrentLevel);

			m_playBoard.gameObject.SetActive(true);
            m_playBoard.OnUpdateScoreCallback = OnUpdateScore;
            m_playBoard.BuildRowImplement = BuildRowData;
            m_playBoard.VerifyRowImplement = VerifyRowData;
            m_playBoard.Prepare(m_levelData, m_level);
        }

        /// <summary>
        /// Moves on once elapsedTime exceeds 0.2.
        /// </summary>
        protected virtual bool OnUpdatePrepare(double elapsedTime)
        {
            if (0.2f < elapsedTime)
            {
                SetState(STATE_READY);
            }

			return true;
        }

        protected virtual void OnLeavePrepare()
        {
        }

        protected virtual void OnEnterReady()
        {
        }

        /// <summary>
        /// Moves on once elapsedTime exceeds 0.5.
        /// </summary>
        protected virtual bool OnUpdateReady(double elapsedTime)
        {
            if (0.5 < elapsedTime)
            {
                SetState(STATE_START);
            }

			return true;
        }

        protected virtual void OnLeaveReady()
        {
        }

        /// <summary>
        /// Announces StartPlay, opens the StartPlay UI, plays the start sound, resets the continue
        /// count and puts the board in its ready state.
        /// </summary>
        protected virtual void OnEnterStart()
        {
			EventMessenger.Broadcast (Message.StartPlay, MessengerMode.DONT_REQUIRE_LISTENER);

			SingletonBehaviour<UIManager>.Instance.Open ("StartPlay");

			SystemBehaviour<SoundManager>.Instance.PlayOneShot (m_startSfxClip);

			m_continueCount = 0;

            m_playBoard.SetState(STATE_READY);
        }

        /// <summary>
        /// Moves on once elapsedTime reaches 0.1.
        /// </summary>
        protected virtual bool OnUpdateStart(double elapsedTime)
        {
            if (0.1f <= elapsedTime)
            {
                SetState(STATE_PLAY);
            }

			return true;
        }

        protected virtual void OnLeaveStart()
        {
        }

        /// <summary>
        /// The board starts only here, one state after the subscene's start.
        /// </summary>
        protected virtual void OnEnterPlay()
        {
            m_playBoard.SetState(STATE_START);
        }

        protected virtual bool OnUpdatePlay(double elapsedTime)
        {
			return true;
        }

        protected virtual void OnLeavePlay()
        {
        }

        /// <summary>
        /// IsPlaying stays true from prepare until end.
        /// </summary>
        protected virtual void OnEnterEnd()
        {
			IsPlaying = false;
        }

        protected virtual bool OnUpdateEnd(double elapsedTime)
        {
			return true;
        }

        protected virtual void OnLeaveEnd()
        {
        }
    }
}
