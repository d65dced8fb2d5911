/*
 * Forms the base for board cells. On Awake it gathers the Function and Action components on its
 * own object and initializes them with the cell. Action components then follow the cell's deploy,
 * activation, scroll-down and state store/restore events, while Function components react to ball
 * triggers and to the destruction of an active cell. ScrollDown tweens the cell one unit down, and
 * when the tween completes, OnUpdatedRow snapshots state, restarts the motor and notifies the
 * actions. Visual feedback covers fading through an optional Fader, alpha on all child sprites, a
 * timed hit particle effect and a throttled punch, scale and fade hit animation.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.NiceVibrations;
using DORRATO.Generic;
using DORRATO.Sound;
using NorlaZa.AlviRix.PBrick;
using DG.Tweening;

namespace BBreaker
{
    public abstract class Cell : Entity
    {
        /// <summary>
        /// Length in seconds of every one-unit vertical move, used for both the spawn drop in
        /// OnSpawned and ScrollDown, and also as the fade-in length on spawn.
        /// </summary>
        public const float SCROLL_DOWN_DURATION = 0.5f;

        public string m_name;
        public string m_comment;
        [Header("Cell")]
        public int m_id = -1;
        public bool m_isReflectable = true;
        public CellCategory m_cellCategory;
        [Header("Size")]
        public int m_width = 1;
        public int m_height = 1;

        public ParticleSystem m_hitFx;

        /// <summary>
        /// When true, ScrollDown skips the move tween and the motor stop and calls OnUpdatedRow at
        /// once, which then also skips the actions' OnScrollDown.
        /// </summary>
        public bool m_ignoreScrollDown;

        [Header("Renderer")]
        public SpriteRenderer m_renderer;

        /// <summary>
        /// Optional overlay that PlayHitAnimation tints with m_hitColor, scales to m_hitScale and
        /// fades out; it is hidden on enable and again when its fade completes.
        /// </summary>
        public SpriteRenderer m_hitRenderer;
        public Vector3 m_hitScale = new Vector3(1.2f, 1.2f, 1.2f);

        [Header("Development Helper")]
        public SpriteRenderer m_devHelper;

        /// <summary>
        /// Set only by the board overload of AttachTo; the Transform overload used by Prepare
        /// leaves it unchanged, and OnTrigger and OnHitFailedLine read it.
        /// </summary>
        protected BrickPlayBoard m_brickBoard;
        protected List<SpriteRenderer> m_subRenderers;
        private Action.Fader m_fader;
        private Function.Function[] m_functions;
        private Action.Action[] m_actions;
        /// <summary>
        /// Holds the looping particle systems found under the cell in Awake, each of which is
        /// stopped there.
        /// </summary>
        private List<ParticleSystem> m_psList;
        /// <summary>
        /// Seconds left before Update hides the hit effect object; each played hit sets it to the
        /// effect's main duration, and Update counts it down per frame.
        /// </summary>
        private float m_hitFxTime;
        private Action.Motor m_motor;
        protected Color m_hitColor;
        private Vector3 m_defScale;
        private Tween m_hitBodyTweener;
        private Tween m_hitScaleTweener;
        private Tween m_hitFadeTweener;
        /// <summary>
        /// Time.time of the last accepted PlayHitAnimation call, used to drop calls that arrive
        /// within 0.1 seconds of it.
        /// </summary>
        private float m_latestHitTime;

        public NorlaZa.AlviRix.PBrick.Level.Slot ReferedSlot { get; set; }

        public Color HitColor { 
            get {
                return m_hitColor;
            }
        }

        /// <summary>
        /// Entity.Awake runs first, so the transform cache, render order and providers are set up
        /// before the components are initialized with this cell.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_fader = GetComponent<Action.Fader>();
            // Only components on this same game object are collected, and the arrays are captured
            // once, so later lifecycle calls reach just the components present at Awake.
            m_functions = GetComponents<Function.Function>();
            for (int i = 0; i < m_functions.Length; i++)
            {
                m_functions[i].Initialize(this);
            }
            m_actions = GetComponents<Action.Action>();
            for (int i = 0; i < m_actions.Length; i++)
            {
                m_actions[i].Initialize(this);
            }

            // The hit effect starts hidden; ActivateHitFx and OnTrigger show it, and Update hides
            // it again when its timer runs out.
            if(m_hitFx)
            {
                m_hitFx.gameObject.SetActive(false);
            }

            if(m_devHelper)
            {
                m_devHelper.gameObject.SetActive(false);
            }

            //* gameObject가 비활성화 되었을 경우 ParticleSystem.Stop()이 예외를 발생시키기 때문에 loop인 PS들은
            //* 이 곳에서 끄도록 한다.
            ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pss.Length; ++i)
            {
                if (true == pss[i].main.loop)
                {
                    if (m_psList == null)
                        m_psList = new List<ParticleSystem>();

                    m_psList.Add(pss[i]);
                    pss[i].Stop();
                }
            }

            // The default body scale is the base for the punch amount in PlayHitAnimation: a scale
            // of (1,1,1) gives a punch of (-0.075,-0.075,-0.075).
            if (m_renderer)
            {
                m_defScale = m_renderer.transform.localScale;
                // The list is created only if sprite renderers are found under m_renderer, so it
                // may stay null.
                SpriteRenderer[] subRenderers = m_renderer.GetComponentsInChildren<SpriteRenderer>();
                if (0 < subRenderers.Length)
                {
                    m_subRenderers = new List<SpriteRenderer>();
                    m_subRenderers.AddRange(subRenderers);
                }
            }

            m_motor = GetComponent<Action.Motor>();
        }

        /// <summary>
        /// Each enable starts with the fader component off and the hit overlay hidden, while
        /// Entity.OnEnable turns all child colliders back on.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            if (m_fader)
            {
                m_fader.enabled = false;
            }

            if (m_hitRenderer != null)
            {
                m_hitRenderer.enabled = false;
            }
        }

        /// <summary>
        /// Completing each stored tween jumps it to its end state and runs its callback, so the hit
        /// overlay is hidden by the fade's OnComplete; the tweens are kept rather than killed
        /// because they are built with auto-kill off for reuse.
        /// </summary>
        private void OnDisable()
        {
            if (m_hitBodyTweener != null)
            {
                m_hitBodyTweener.Complete();
            }
            if (m_hitScaleTweener != null)
            {
                m_hitScaleTweener.Complete();
            }
            if (m_hitFadeTweener != null)
            {
                m_hitFadeTweener.Complete();
            }
        }

        public override void AttachTo(BrickPlayBoard board, bool resetScale = true, bool attachTransform = false)
        {
            base.AttachTo(board, resetScale, attachTransform);
            m_brickBoard = board;
        }

        /// <summary>
        /// Entity.SetFieldPosition moves the cell and leaves it inactive; only then does each
        /// action get OnDeployed.
        /// </summary>
        public override void SetFieldPosition(int x, int y)
        {
            base.SetFieldPosition(x, y);
            for (int i = 0; i < m_actions.Length; i++)
            {
                m_actions[i].OnDeployed();
            }
        }

        /// <summary>
        /// Parents the cell under a plain transform and sets alpha 0, which turns off colliders and
        /// stops particle systems; this path does not set the board.
        /// </summary>
        public void Prepare(Transform parent)
        {
            AttachTo(parent);
            Alpha(0.0f);
        }

        public override void Activate()
        {
            base.Activate();

            for (int i = 0; i < m_actions.Length; i++)
            {
                m_actions[i].enabled = true;
            }

            EnableMotor(true);
        }

        public override void Inactivate()
        {
            for (int i = 0; i < m_actions.Length; i++)
            {
                m_actions[i].enabled = false;
            }

            base.Inactivate();
        }

        /// <summary>
        /// The cell is lifted one unit and eased back down, so a cell placed at y=3 starts at 4 and
        /// ends at 3. Action state is stored immediately. Only when a Fader exists does the fade-in
        /// end by calling Activate, so a cell without one is not activated here.
        /// </summary>
        public void OnSpawned()
        {
            m_transform.localPosition += Vector3.up;
            m_transform.DOLocalMoveY(m_transform.localPosition.y - 1.0f, SCROLL_DOWN_DURATION).SetEase(Ease.OutCubic);
            StoreCurrentState();
            FadeIn(SCROLL_DOWN_DURATION, true);
        }

        /// <summary>
        /// Runs when a scroll tween finishes, or at once when scroll-down is ignored. It snapshots
        /// action state, restarts the motor that ScrollDown stopped if the cell is still active,
        /// and tells the actions a scroll happened unless scroll-down is ignored.
        /// </summary>
        protected virtual void OnUpdatedRow()
        {
            StoreCurrentState();

            if (IsActive)
            {
                EnableMotor(true);
            }

            if (false == m_ignoreScrollDown)
            {
                for (int i = 0; i < m_actions.Length; i++)
                {
                    m_actions[i].OnScrollDown();
                }
            }
        }

        /// <summary>
        /// Forwards to the board's ForceFailed, so it requires m_brickBoard to have been set
        /// through AttachTo(BrickPlayBoard).
        /// </summary>
        public void OnHitFailedLine()
        {
            m_brickBoard.ForceFailed();
        }

        protected override void StoreCurrentState()
        {
            base.StoreCurrentState();
            for (int i = 0; i < m_actions.Length; i++)
            {
                m_actions[i].StoreCurrentState();
            }
        }

        public override void RestoreState()
        {
            base.RestoreState();
            for (int i = 0; i < m_actions.Length; i++)
            {
                m_actions[i].RestoreState();
            }
        }

        private void EnableMotor(bool enable)
        {
            if (m_motor)
            {
                if (enable)
                {
                    m_motor.Move();
                }
                else
                {
                    m_motor.Stop();
                }
            }
        }

        /// <summary>
        /// The target y is read from the position at call time, so a cell at y=5 tweens to 4. The
        /// motor stays stopped during the move until OnUpdatedRow restarts it.
        /// </summary>
        public void ScrollDown()
        {
            if (m_ignoreScrollDown)
            {
                OnUpdatedRow();
                return;
            }

            if (IsActive)
            {
                EnableMotor(false);
            }

            m_transform.DOLocalMoveY(m_transform.localPosition.y - 1.0f, SCROLL_DOWN_DURATION).SetEase(Ease.OutCubic).OnComplete(OnUpdatedRow);
        }

        /// <summary>
        /// Does nothing without a Fader; with afterActivate set, Activate runs as the fade's
        /// completion callback.
        /// </summary>
        public void FadeIn(float duration = 0.5f, bool afterActivate = false)
        {
            if(m_fader)
            {
                if(afterActivate)
                {
                    m_fader.FadeIn(duration, Activate);
                }
                else
                {
                    m_fader.FadeIn(duration);
                }
            }
        }

        /// <summary>
        /// Without a Fader the fade is skipped, but OnDestroyed still runs immediately when
        /// afterDestroy is set.
        /// </summary>
        public void FadeOut(float duration = 0.5f, bool afterDestroy = false)
        {
            if (m_fader)
            {
                if (afterDestroy)
                {
                    m_fader.FadeOut(duration, OnDestroyed);
                }
                else
                {
                    m_fader.FadeOut(duration);
                }
            }
            else
            {
                if (afterDestroy)
                {
                    OnDestroyed();
                }
            }
        }

        /// <summary>
        /// Any alpha above 0 enables colliders, while 0 or below disables them, so a fully
        /// transparent cell takes no collisions. The sprite search includes inactive children, and
        /// every active child particle system is stopped whatever the alpha.
        /// </summary>
        public virtual void Alpha(float alpha)
        {
            if (0.0f < alpha)
            {
                TurnOnCollider();
            }
            else
            {
                TurnOffCollider();
            }
            SpriteRenderer[] subRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            for(int i = 0; i < subRenderers.Length; ++i)
            {
                Color newColor = subRenderers[i].color;
                newColor.a = alpha;
                subRenderers[i].color = newColor;
            }

            ParticleSystem[] pss = GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pss.Length; ++i)
            {
                pss[i].Stop(true);
            }
        }

        /// <summary>
        /// Replays the effect only when at most 75% of its duration remains. With a 1 s effect, a
        /// hit 0.2 s after the previous one (0.8 s left) is ignored, while one at 0.3 s (0.7 s
        /// left) replays and resets the timer to 1 s.
        /// </summary>
        protected void ActivateHitFx(bool hit = true)
        {
            if (hit && m_hitFx)
            {
                if (m_hitFx.main.duration * 0.75f >= m_hitFxTime)
                {
                    m_hitFxTime = m_hitFx.main.duration;

                    if (false == m_hitFx.gameObject.activeSelf)
                    {
                        m_hitFx.gameObject.SetActive(true);
                    }
                    m_hitFx.Play();
                }
            }
        }

        protected virtual void UpdateColor(int colorIndex)
        {
        }

        /// <summary>
        /// A ball that hits the same cell twice in a row is ignored by comparing instance IDs.
        /// Otherwise the hit effect replays without the 75% check, every function reacts, and the
        /// ball records this cell as its latest hit.
        /// </summary>
        protected virtual void OnTrigger(Ball ball)
        {
            if(ball.LatestHitObject == gameObject.GetInstanceID())
            {
                return;
            }

            if (m_hitFx)
            {
                m_hitFxTime = m_hitFx.main.duration;

                if (false == m_hitFx.gameObject.activeSelf)
                {
                    m_hitFx.gameObject.SetActive(true);
                }
                m_hitFx.Play();
            }

            for (int i = 0; i < m_functions.Length; ++i)
            {
                m_functions[i].OnTrigger(m_brickBoard, ball);
            }

            ball.LatestHitObject = gameObject.GetInstanceID();
        }

        /// <summary>
        /// Functions get OnInvalidated only if the cell is still active, and this happens before
        /// Entity.OnDestroyed spawns the destroy effect and may return the cell to the pool.
        /// </summary>
        public override void OnDestroyed()
        {
            if(IsActive)
            {
                for (int i = 0; i < m_functions.Length; ++i)
                {
                    m_functions[i].OnInvalidated();
                }
            }

            base.OnDestroyed();
        }

        /// <summary>
        /// Breaks the link between the level slot and this cell in both directions before the pool
        /// takes the cell back, so the slot no longer refers to a recycled object.
        /// </summary>
        public override void OnInactiveReusable()
        {
            if(ReferedSlot != null)
            {
                ReferedSlot.m_entity = null;
                ReferedSlot = null;
            }
            base.OnInactiveReusable();
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            // m_hitFxTime is only set above 0 when m_hitFx exists; when the countdown reaches or
            // overshoots zero, it is clamped to 0 and the effect object is deactivated.
            if (0.0f < m_hitFxTime)
            {
                m_hitFxTime -= Time.deltaTime;
                if (0.0f >= m_hitFxTime)
                {
                    m_hitFxTime = 0.0f;
                    m_hitFx.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Calls less than 0.1 s after the last accepted one are dropped. Each tween is created
        /// once with auto-kill off, then completed and restarted on later hits, so rapid hits reuse
        /// tweens instead of stacking new ones.
        /// </summary>
        public void PlayHitAnimation()
        {
            if(Time.time - m_latestHitTime < 0.1f)
            {
                return;
            }

            if (m_hitBodyTweener != null)
            {
                m_hitBodyTweener.Complete();
                m_hitBodyTweener.Restart();
            }
            else
            {
                // Punches the body scale inward by 7.5% of its default for 0.15 s, with 10
                // vibrations and elasticity 1.
                m_hitBodyTweener = m_renderer.transform.DOPunchScale(m_defScale * -0.075f, 0.15f, 10, 1.0f);
                m_hitBodyTweener.SetAutoKill(false);
            }

            if (m_hitRenderer != null)
            {
                if (m_hitScaleTweener != null)
                {
                    m_hitScaleTweener.Complete();
                    // Completing the scale tween leaves the overlay at m_hitScale, so its scale
                    // goes back to 1 before the restart replays the grow.
                    m_hitRenderer.transform.localScale = Vector3.one;
                    m_hitRenderer.enabled = true;
                    m_hitScaleTweener.Restart();
                }
                else
                {
                    m_hitRenderer.enabled = true;
                    m_hitScaleTweener = m_hitRenderer.transform.DOScale(m_hitScale, 0.15f);
                    m_hitScaleTweener.SetAutoKill(false);
                }
                m_hitRenderer.color = m_hitColor;

                if(m_hitFadeTweener != null)
                {
                    m_hitFadeTweener.Complete();
                    m_hitRenderer.color = m_hitColor;
                    m_hitRenderer.enabled = true;
                    m_hitFadeTweener.Restart();
                }
                else
                {
                    // Fades the overlay to transparent over 0.15 s and hides it on completion;
                    // restarts reapply the hit color first because the previous run ended at alpha
                    // 0.
                    m_hitFadeTweener = m_hitRenderer.DOFade(0.0f, 0.15f).OnComplete(() =>
                    {
                        m_hitRenderer.enabled = false;
                    });
                    m_hitFadeTweener.SetAutoKill(false);
                }
            }

            m_latestHitTime = Time.time;
        }
    }
}
