/*
 * Hyper ball result screen: animates the stored best score for this mode and the run's score up
 * from zero over one second, then starts ShowSubGroups with 1.5.
 */
using UnityEngine;
using DORRATO.UI.Helper;

namespace BBreaker
{
    public class UIHyperBallResult : UIResult
    {
        public ProgressivePoint m_score;
        public ProgressivePoint m_bestScore;

        protected override void OnOpen() {
            base.OnOpen();

            m_bestScore.InitValue(0);
            m_score.InitValue(0);

            m_bestScore.SetValue((int)PlayerManager.GetBestScore(Mode), 1f);
            m_score.SetValue(Score, 1f);

            StartCoroutine(ShowSubGroups(1.5f));
        }   
    }
}
