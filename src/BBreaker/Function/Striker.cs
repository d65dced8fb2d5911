using System.Collections.Generic;
using UnityEngine;

namespace BBreaker.Function
{
    /// <summary>
    /// This class is a striker that allows you to administer a defined amount of shock to cell object at a specified range.
    /// </summary>
    public class Striker : Function
    {
        // Designate effective range.
        public EffectiveRange m_effectiveRange;
        // Designates the effective range that the function affects.
        public int m_range = 1;
        // Designates the effective intensity that function affects.
        public int m_power = 1;     // Damage

        // Cells container
        private List<Destroyable> m_destroyableList = new List<Destroyable>();
        
        public override void OnTrigger(BrickPlayBoard playBoard, Ball ball)
        {
            // Brute the cells inside of range
            if(m_effectiveRange == EffectiveRange.Range)
            {
                // The box side is twice the range, so m_range works like a radius in cells; a
                // range of 1 gives a 2-unit box.
                GetDestroyableInBoxedRange(m_range * 2, ref m_destroyableList);
            }
            else
            {
                GetDestroyable(m_effectiveRange, ref m_destroyableList);
            }

            for (int i = 0; i < m_destroyableList.Count; i++)
            {
                // The false argument marks this as a non-projectile hit, unlike the projectile,
                // which passes true.
                m_destroyableList[i].OnHit(m_power, false);
            }

            // Sfx
            playBoard.PlayStrikerSfx();

            // Release reference
            m_destroyableList.Clear();
        }
    }   // public class Striker : Function
}   // namespace BBreaker.Function
