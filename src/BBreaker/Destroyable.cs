/*
 * Adds durability to a cell. Hits lower a non-negative durability value, which sets the brick and
 * text colors through the board's color index and Configure. When durability reaches zero, the
 * cell is destroyed with haptics, a sound and an extra pooled effect. Coverable cells switch a
 * cover shield on each row update, and while covered they ignore hits unless the shield is
 * bypassed. Durability is copied into the referenced level slot on hit and restore.
 */
using UnityEngine;
using MoreMountains.NiceVibrations;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Sound;
using DG.Tweening;
using TMPro;
using System.Collections;

namespace BBreaker
{
    public class Destroyable : Cell
    {
        public GameObject m_specialFxPrefab;
        public Sfx m_destroySfx;

        [Header("Durability")]
        public TextMeshPro m_durabilityText;
        public bool m_useTextColor = true;

        [Header("Coverable")]
        public bool m_coverable;
        public SpriteRenderer m_coverRenderer;
        public bool m_coveredAtStart = true;
        public Sfx m_coveredSfx;
        private bool m_isCovered;
        private bool m_isFirstCovered;

        private int m_durability;
        private int m_storedDurability;

        public int CurDurability
        {
            get
            {
                return m_durability;
            }
        }

        protected override void UpdateRenderOrder(int baseOrder = 0)
        {
            base.UpdateRenderOrder(baseOrder);
        }

        public override void SetFieldPosition(int x, int y)
        {
            base.SetFieldPosition(x, y);
            if (m_coverable)
            {
                // m_isCovered starts as the opposite of m_coveredAtStart because the first
                // OnUpdatedRow toggles it, and m_isFirstCovered makes that first toggle instant
                // rather than animated.
                m_isCovered = !m_coveredAtStart;
                m_isFirstCovered = true;
                if (m_coverRenderer)
                {
                    m_coverRenderer.gameObject.SetActive(m_isCovered);
                    // Any cover tweens still running from earlier use are killed, and the cover's
                    // color and scale go back to their rest values.
                    m_coverRenderer.DOKill(false);
                    m_coverRenderer.transform.DOKill(false);
                    m_coverRenderer.color = Color.white;
                    m_coverRenderer.transform.localScale = Vector3.one;
                }
            }
        }

        public void UpdateColor()
        {
            // A negative index from the board leaves the colors unchanged.
            int colorIndex = m_brickBoard.GetColorIndex(m_durability);
            if (0 <= colorIndex)
            {
                UpdateColor(colorIndex);
            }
        }

        public override void Alpha(float alpha)
        {
            base.Alpha(alpha);
            if (m_durabilityText)
            {
                Color newColor = m_durabilityText.color;
                newColor.a = alpha;
                m_durabilityText.color = newColor;
            }
        }

        protected virtual void UpdateDurability(int durability)
        {
            m_durability = durability;
            UpdateColor();

            if (m_durabilityText)
            {
                // The "n0" format shows the value with group separators and no decimals, so 12345
                // becomes 12,345 in an English culture.
                m_durabilityText.text = durability.ToString("n0");
            }
        }

        /// <summary>
        /// Brick and text colors keep their renderers' current alpha, so recoloring mid-fade does
        /// not undo the fade. The destroy effect color ends up as the text color when text coloring
        /// applies, and otherwise as the brick color.
        /// </summary>
        protected override void UpdateColor(int colorIndex)
        {
            base.UpdateColor(colorIndex);

            Color brickColor = Configure.Instance.GetBrickColor(colorIndex);
            brickColor.a = m_renderer.color.a;
            m_renderer.color = brickColor;
            m_hitColor = brickColor;
            if(m_hitRenderer != null)
            {
                m_hitRenderer.color = m_hitColor;
            }

            if (m_useTextColor && m_durabilityText)
            {
                brickColor = Configure.Instance.GetTextColor(colorIndex);
                brickColor.a = m_durabilityText.color.a;
                m_durabilityText.color = brickColor;
            }

            m_destroyFxWithColor = true;
            m_destroyFxColor = brickColor;
        }

        protected void IncreaseDurability(int increaseValue)
        {
            UpdateDurability(Mathf.Max(0, m_durability + increaseValue));
        }

        /// <summary>
        /// Positive amounts subtract and clamp at 0, while zero or negative amounts set durability
        /// straight to 0, so DecreaseDurability(0) empties the cell.
        /// </summary>
        public void DecreaseDurability(int decreaseValue)
        {
            if (0 < decreaseValue)
            {
                UpdateDurability(Mathf.Max(0, m_durability - decreaseValue));
            }
            else
            {
                UpdateDurability(0);
            }
        }

        /// <summary>
        /// The removed amount is truncated: at durability 10, a rate of 0.25 removes (int)2.5 = 2
        /// and leaves 8.
        /// </summary>
        protected void DecreaseDurabilityWithRate(float rate)
        {
            UpdateDurability(Mathf.Max(0, m_durability - (int)(m_durability * rate)));
        }

        /// <summary>
        /// Plays the assigned destroy clip if there is one, else the board's default destroy sound,
        /// and then spawns the special effect from the pool at the cell's position.
        /// </summary>
        public override void OnDestroyed()
        {
            base.OnDestroyed();
            SystemBehaviour<Configure>.Instance.TriggerHaptics(HapticTypes.MediumImpact);
            if (!m_destroySfx.m_audipClip)
            {
                m_board.PlayDestroySfx();
            }
            else
            {
                SoundManager.Instance.PlayFx(m_destroySfx.m_audipClip);
            }
            ObjectPoolManager.InstantiateWithPool(m_specialFxPrefab, SafeTransform.position);
        }

        public void SetDurability(int durability)
        {
            m_durability = durability;
            UpdateDurability(durability);
        }

        private IEnumerator InactivateCover()
        {
            float duration = 0.35f;
            m_coverRenderer.DOFade(0.0f, duration);
            m_coverRenderer.transform.DOScale(1.5f, duration);
            yield return new WaitForSeconds(duration);
            m_coverRenderer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Covering fades the cover in while shrinking it from 1.5× to 1, and uncovering fades it
        /// out while growing it to 1.5× before deactivating it. The first toggle after placement
        /// skips both animations.
        /// </summary>
        private void ToggleCovered()
        {
            m_isCovered = !m_isCovered;
            if (m_isCovered)
            {
                m_coverRenderer.gameObject.SetActive(true);
                if (!m_isFirstCovered)
                {
                    float duration = 0.35f;
                    m_coverRenderer.DOFade(1f, duration);
                    m_coverRenderer.transform.localScale = Vector3.one * 1.5f;
                    m_coverRenderer.transform.DOScale(1.0f, duration);
                }
                else
                {
                    m_coverRenderer.transform.localScale = Vector3.one;
                }
            }
            else
            {
                if (!m_isFirstCovered)
                {
                    StartCoroutine(InactivateCover());
                }
                else
                {
                    m_coverRenderer.gameObject.SetActive(false);
                }
            }

            m_isFirstCovered = false;
        }

        protected override void OnUpdatedRow()
        {
            base.OnUpdatedRow();

            if (m_coverable)
            {
                ToggleCovered();
            }
        }

        protected override void StoreCurrentState()
        {
            base.StoreCurrentState();
            m_storedDurability = m_durability;
        }

        /// <summary>
        /// Rolls durability back to the snapshot and rewrites the slot's cell id and durability to
        /// match.
        /// </summary>
        public override void RestoreState()
        {
            base.RestoreState();
            if(ReferedSlot != null)
            {
                ReferedSlot.m_cell = m_id;
                ReferedSlot.m_durability = m_storedDurability;
            }
            UpdateDurability(m_storedDurability);
        }

        /// <summary>
        /// Returns false only when durability is already 0, and true otherwise, even when the cover
        /// absorbs the hit. At durability 3, power 1 leaves 2 and plays the hit sound and
        /// animation, while power 5 clamps to 0 and destroys the cell.
        /// </summary>
        public bool OnHit(int power, bool ignoreShield = false)
        {
            if (0 >= m_durability)
            {
                return false;
            }

            if (false == m_isCovered || true == ignoreShield)
            {
                ActivateHitFx();
                DecreaseDurability(power);
                if(ReferedSlot != null)
                {
                    ReferedSlot.m_durability = m_durability;
                }

                if (0 < m_durability)
                {
                    m_board.PlayHitSfx();
                    PlayHitAnimation();
                }
                else
                {
                    OnDestroyed();
                }
            }
            else
            {
                SoundManager.Instance.PlayFx(m_coveredSfx);
            }

            return true;
        }
    }
}
