/*
 * Classic-mode result screen: counts score and reached level up from zero over one second, then
 * starts the ShowSubGroups coroutine with 1.5.
 */
using UnityEngine;
using DORRATO.UI.Helper;

namespace BBreaker
{
    public class UIClassicResult : UIResult
    {
        public ProgressivePoint m_score;

        public ProgressivePoint m_level;

        protected override void OnOpen() {
            base.OnOpen();

            m_score.InitValue(0);
            m_level.InitValue(0);

            m_score.SetValue(Score, 1f);
            m_level.SetValue(CurrentLevel, 1f);

            StartCoroutine(ShowSubGroups(1.5f));
        }        
    }
}
