/*
 * Supplies an Inspector-set score amount, one by default, as an IProvider of type Score.
 */
using UnityEngine;

namespace BBreaker.Provider
{
    public class Score : MonoBehaviour, IProvider
    {
        public int m_score = 1;

        public ProviderType Type {
            get { return ProviderType.Score; }
        }

        public int Value {
            get { return m_score; }
        }
    }
}
