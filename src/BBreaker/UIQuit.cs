/*
 * Quit confirmation that shows a middle banner for players without ad removal and hides it on
 * close. From here the player either opens the more-games page or quits the application.
 */
using UnityEngine;
using UnityEngine.UI;
using DORRATO.UI;
using DORRATO.Generic;
using BBreaker.Data;
using DORRATO;
using DORRATO.Table;

namespace BBreaker
{
    public class UIQuit : UILayer
    {
        protected override void OnOpen() {
            base.OnOpen();

            if (false == PlayerManager.IsNoAds) {
                SystemBehaviour<ADManager>.Instance.ShowMiddleBanner();
            }
        }

        public override void Close() {
            // Hidden even when no banner was shown.
            SystemBehaviour<ADManager>.Instance.HideMiddleBanner();
            base.Close();
        }

        public void OnMoreGames() {
            SystemBehaviour<Configure>.Instance.OpenMoreGames();
        }

        public void OnQuit() {
            Application.Quit();
        }
    }
}
