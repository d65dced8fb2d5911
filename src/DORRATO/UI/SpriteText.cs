/*
 * Draws a positive integer as a row of digit sprites. Awake clones m_refRenderer until there are
 * m_maxPlace renderers under the same parent. SetNumber fills them from the least significant
 * digit leftward, hides the unused ones and moves this object's own transform so that the row is
 * centered on its starting position. The Color property and UpdateRenderOrder apply one color or
 * sorting order to every renderer.
 */
using System.Collections.Generic;

using UnityEngine;



namespace DORRATO.UI
{
    public class SpriteText : MonoBehaviour
    {
        public SpriteRenderer m_refRenderer;
        /// <summary>
        /// Indexed by digit value, so entry i must be the sprite for digit i, from 0 to 9.
        /// </summary>
        public Sprite[] m_refSprites;

        /// <summary>
        /// Total renderer count, including m_refRenderer; digits beyond it are dropped from the
        /// high end, so 12345 with 4 places shows 2345.
        /// </summary>
        public int m_maxPlace = 4;

        Color m_color = Color.white;
        public Color Color
        {
            get { return m_color; }
            // Applies the color to every digit renderer; before Awake the list is empty, so only
            // m_color is stored.
            set
            {
                m_color = value;

                for(int i = 0; i < m_renderers.Count; ++i)
                {
                    m_renderers[i].color = m_color;
                }
            }
        }
        private Transform m_transform;
        private Vector3 m_basePosition;
        List<SpriteRenderer> m_renderers = new List<SpriteRenderer>();
        
        void Awake()
        {
            m_transform = transform;
            // SetNumber always offsets from this captured position, so any other move of this
            // transform is overwritten by the next SetNumber.
            m_basePosition = m_transform.localPosition;

            m_renderers.Add(m_refRenderer);
            // Starts at 1 because m_refRenderer itself is the first place.
            for(int i = 1;i < m_maxPlace; ++i)
            {
                var newTextObject = GameObject.Instantiate(m_refRenderer.gameObject);
                newTextObject.name = "place_" + i.ToString();
                newTextObject.transform.parent = m_refRenderer.transform.parent;
                // Assigning transform.parent keeps the world transform and can change localScale,
                // so the reference scale is copied back.
                newTextObject.transform.localScale = m_refRenderer.transform.localScale;
                m_renderers.Add(newTextObject.GetComponent<SpriteRenderer>());
            }
            
            // Pushes the reference renderer's color onto all clones through the Color setter.
            Color = m_refRenderer.color;

        }
        /// <summary>
        /// Counts decimal digits by repeated division: 0 gives 0, 305 gives 3, and -42 gives 2.
        /// </summary>
        private int GetPlaceCount(int number)
        {
            int place = 0;
            while (0 != number)
            {
                number /= 10;
                place += 1;
            }
            return place;
        }

        public void SetNumber(int number)
        {
            int index = 0;
            int digit = 0;
            int placeCount = 0;
            float totalWidth = 0;
            Vector3 position = Vector3.zero;

            // Zero or a negative number never enters this loop, so every renderer ends up hidden.
            while (0 < number && index < m_renderers.Count)
            {
                digit = number % 10;
                number /= 10;

                m_renderers[index].gameObject.SetActive(true);
                m_renderers[index].sprite = null;
                m_renderers[index].sprite = m_refSprites[digit];

                // Each digit takes its texture width plus 10 pixels; a 40-pixel sprite gives
                // halfSize 25, is centered 0.125 left of the running position, moves it 0.25 left
                // in total and adds 0.25 to totalWidth.
                float halfSize = (m_renderers[index].sprite.textureRect.width + 10) * 0.5f;
                position.x -= halfSize * 0.00500f;

                // Apply position of each numbers
                m_renderers[index].transform.localPosition = position;
                position.x -= halfSize * 0.00500f;
                totalWidth += halfSize * 0.0100f;
                
                index += 1;
                placeCount += 1;
            }

            for (; index < m_renderers.Count; ++index)
            {
                m_renderers[index].gameObject.SetActive(false);
            }

            if (0 < placeCount)
            {
                // Shifting right by half the total advance, scaled by this transform's y scale,
                // centers the row; two 0.25-wide digits give a shift of 0.25 times that scale.
                m_transform.localPosition = m_basePosition + new Vector3(totalWidth * 0.5f, 0, 0) * m_transform.localScale.y;

                // Additional fit for even number of digits
                if(0 == placeCount % 2)
                {
                    // Even counts move a further totalWidth/(2*placeCount); two digits with
                    // totalWidth 0.5 move another 0.125.
                    m_transform.localPosition += new Vector3(totalWidth*(0.5f/placeCount), 0, 0) * m_transform.localScale.y;
                }
            }   
        }

		public void UpdateRenderOrder(int baseOrder)
		{
            for(int i = 0; i < m_renderers.Count; ++i)
            {
                // Every digit gets the same sorting order.
                m_renderers[i].sortingOrder = baseOrder;
            }
		}
    }
}
