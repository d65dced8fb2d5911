/*
 * Supplies an Inspector-set money amount, one by default, as an IProvider of type Money.
 */
using UnityEngine;

namespace BBreaker.Provider
{
    public class Money : MonoBehaviour, IProvider
    {
        public int m_value = 1;

        public ProviderType Type {
            get { return ProviderType.Money; }
        }

        public int Value {
            get { return m_value; }
        }
    }
}
