/*
 * A dialog whose withdraw button runs OnWithdrawCallback, if one is set, and then closes.
 */
using System;
using DORRATO.UI;

namespace BBreaker
{
    public class UIWithdrawConsent : UILayer
    {
        public System.Action OnWithdrawCallback;

        #region Btn Handler
        public void OnWithdraw()
        {
            OnWithdrawCallback?.Invoke();
            Close();
        }
        #endregion
    }
}
