/*
 * Supplies an Inspector-set life amount, one by default, as an IProvider of type Life.
 */
using UnityEngine;

namespace BBreaker.Provider
{
    public class Life : MonoBehaviour, IProvider
    {
        public int m_life = 1;

        public ProviderType Type {
            get { return ProviderType.Life; }
        }

        public int Value {
            get { return m_life; }
        }
    }
}
