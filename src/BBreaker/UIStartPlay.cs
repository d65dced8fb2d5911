/*
 * Shows a start caption when the layer opens. Awake sets the text to triple size and fully
 * transparent. The caption then fades in while shrinking to normal size, holds, fades out while
 * growing back to triple size, and the layer closes itself.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Generic;
using DORRATO.Sound;

namespace BBreaker
{
    public class UIStartPlay : UILayer
    {
        public Text m_captionText;

        #region Override
        protected override void Awake()
        {
            base.Awake();

            m_captionText.transform.localScale = (Vector3.one * 3.0f);
            m_captionText.color = new Color(m_captionText.color.r, m_captionText.color.g, m_captionText.color.b, 0.0f);
        }
        #endregion

        #region Coroutines
        private IEnumerator DisplayCaption()
        {
            m_captionText.DOFade(1.0f, 0.5f);
            m_captionText.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

            // The 1.0s wait covers the 0.5s intro plus 0.5s of hold.
            yield return new WaitForSeconds(1.0f);

            // This ends in the same triple-size, transparent state that Awake sets, so a reopened
            // layer plays the same way.
            m_captionText.DOFade(0.0f, 0.5f);
            m_captionText.transform.DOScale(3.0f, 0.5f).SetEase(Ease.InBack);

            // Waits for the exit tween to finish before closing.
            yield return new WaitForSeconds(0.5f);

            Close();
        }
        #endregion

        #region UILayer
        protected override void OnOpen()
        {
            base.OnOpen();

            StartCoroutine(DisplayCaption());
        }
        #endregion
    }
}
