/*
 * When the owning cell is invalidated, this component hits every destroyable cell in the chosen
 * area with bomb power, bypassing covers, and then shakes the camera.
 */
using UnityEngine;

namespace BBreaker.Function
{
    public class Bomb : Function
    {
        public EffectiveRange m_effectiveRange;
        public int m_range = 1;

        private System.Collections.Generic.List<Destroyable> m_destroyableList = new System.Collections.Generic.List<Destroyable>();
        public override void OnInvalidated()
        {
            if (m_effectiveRange == EffectiveRange.Range)
            {
                // A range of 1 is passed as a box size of 2; the shared list is cleared after use,
                // so each explosion starts with an empty list.
                GetDestroyableInBoxedRange(m_range * 2, ref m_destroyableList);
            }
            else
            {
                GetDestroyable(m_effectiveRange, ref m_destroyableList);
            }
            for (int i = 0; i < m_destroyableList.Count; ++i)
            {
                m_destroyableList[i].OnHit(Configure.BOMB_POWER, true);
            }
            m_destroyableList.Clear();

            CameraShake.Instance.ShakeCamera(0.2f, 0.015f);
        }
    }
}
