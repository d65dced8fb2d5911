/*
 * Base behaviour for a UI layer that fades and slides its content in on Open and out on Close,
 * then tells UIManager it has closed and fires a one-shot callback. Open stores the arguments,
 * optionally animates, clears IsClosing and calls OnOpen, which plays the open sound. Close
 * ignores repeat calls through IsClosing, plays the close sound, and runs OnClose either when the
 * fade ends or at once. Hud layers, layers without a CanvasGroup, and layers with the animation
 * flags off skip the tweens. Awake must run before Open, because Awake resolves the content
 * transform and the CanvasGroup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DORRATO.Generic;
using DORRATO.Sound;
using DORRATO.Tween;

namespace DORRATO.UI
{
    public class UILayer : MonoBehaviour
    {
        public enum Type
        {
            Hud,
            Popup,
            Tip,
        }

        public Type m_layerType = Type.Popup;
        public bool m_closeByBackkey;

        [Header("Open & Close Animation")]
        public bool m_usingDefaultAnimation = true;
        public bool m_usingOpenAnimation = true;
        public bool m_usingCloseAnimation = true;
        public float m_openDuration = 0.8f;
        public float m_closeDuration = 0.3f;
        public Ease m_openEaseType = Ease.OutQuad;
        public Ease m_closeEaseType = Ease.InQuad;
        /// <summary>
        /// If left unassigned, Awake falls back to this object's own transform.
        /// </summary>
        public Transform m_contentTransform;
        public bool m_playDefaultTweener = true;
        /// <summary>
        /// Invoked once after a close completes and then cleared, so it has to be assigned again
        /// for each later close.
        /// </summary>
        public Action OnClosedCallback;
        public DORRATO.Tween.Tweener[] m_defaultTweeners;

        [Serializable]
        public  class RatioOffsetTarget
        {
            public string m_comment;
            public float m_ratio;
            [SerializeField]
            public RatioOffset[] m_offsets;
        }

        [Serializable]
        public class RatioOffset
        {
            public RectTransform m_offsetTarget;
            public Vector2 m_offset;

        }

        [Header("Ratio Offset")]
        public RatioOffsetTarget[] m_ratioTargets;

        [Header("Sound")]
        public string m_openClipName = "dialog_open";
        public string m_closeClipName = "dialog_close";

        protected bool IsStarted { get; private set; }
        protected object[] Arguments { get; private set; }
        public bool IsClosing { get; private set; }

        protected CanvasGroup m_canvasGroup;
        protected Transform m_transform;

        protected virtual void Awake()
        {
            m_transform = transform;
            if (!m_contentTransform)
            {
                m_contentTransform = m_transform;
            }
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        protected virtual void Start()
        {
            IsStarted = true;
        }

        public virtual void Open(object[] args)
        {
            Arguments = args;
            if (m_layerType != Type.Hud && m_usingOpenAnimation && m_canvasGroup)
            {
                m_canvasGroup.alpha = 0;
                // Passing true to SetUpdate runs the tween on unscaled time, so it still plays
                // while Time.timeScale is zero.
                m_canvasGroup.DOFade(1, m_openDuration).SetEase(m_openEaseType).SetUpdate(UpdateType.Normal, true);
                if (m_usingDefaultAnimation)
                {
                    // Drops the content 30 units, then tweens it back up; for example, content at
                    // y=0 jumps to -30 and rises to 0.
                    m_contentTransform.transform.localPosition -= new Vector3(0, 30);
                    m_contentTransform.DOLocalMoveY(m_contentTransform.transform.localPosition.y + 30, m_openDuration)
                        .SetEase(m_openEaseType).SetUpdate(UpdateType.Normal, true);
                }
            }
            IsClosing = false;
            OnOpen();
        }

        protected void PlayDefaultTweener(bool isForward)
        {
            // Each tweener is rewound before it plays, so repeated calls restart from the
            // beginning in the requested direction.
            foreach (var tweener in m_defaultTweeners)
            {
                tweener.ResetToBeginning();
                tweener.Play(isForward);
            }
        }


        protected virtual void OnOpen()
        {
            SystemBehaviour<SoundManager>.Instance.PlayUISfx(m_openClipName);
        }

        public virtual void Close()
        {
            // Repeated calls are ignored while a close is under way, and Open resets the flag.
            if (IsClosing)
            {
                return;
            }

            IsClosing = true;
            SystemBehaviour<SoundManager>.Instance.PlayUISfx(m_closeClipName);
            if (m_layerType != Type.Hud && m_usingCloseAnimation && m_canvasGroup)
            {
                // OnClose waits until the fade finishes, so UIManager is told only after the layer
                // has turned fully transparent.
                m_canvasGroup.DOFade(0, m_closeDuration)
                    .SetEase(m_closeEaseType).SetUpdate(UpdateType.Normal, true).OnComplete(OnClose);

                if (m_usingDefaultAnimation)
                {
                    m_contentTransform.DOLocalMoveY(m_contentTransform.transform.localPosition.y - 20, m_closeDuration)
                        .SetEase(m_closeEaseType).SetUpdate(UpdateType.Normal, true);
                }
            }
            else
            {
                OnClose();
            }
        }

        protected virtual void OnClose()
        {
            // The manager is notified before the callback runs.
            SingletonBehaviour<UIManager>.Instance.OnClose(this);
            if (OnClosedCallback != null)
            {
                OnClosedCallback.Invoke();
                OnClosedCallback = null;
            }
        }

        /// <summary>
        /// Always returns false here; because the method is virtual, a derived layer can return a
        /// different value.
        /// </summary>
        public virtual bool Back()
        {
            return false;
        }
    }
}
