/*
 * Keeps player settings in PlayerPrefs as ints, 1 for true and 0 for false, and reads any value
 * greater than zero as true. Each getter has its own default for a key that was never written:
 * sound, notifications and auto sign-in start on, while terms agreement and vibration start off.
 */
using UnityEngine;
using DORRATO;
namespace BBreaker
{
    /// <summary>
    /// Options 옵션
    /// </summary>
    public static class Options
    {
        public static bool TermsAndPrivacyAgreed
        {
            set { PlayerPrefs.SetInt("BBreaker.options.terms", value ? 1 : 0); }
            get { return PlayerPrefs.GetInt("BBreaker.options.terms", 0) > 0; }
        }

        public static bool SoundOn
        {
            set { PlayerPrefs.SetInt("BBreaker.options.sound", value ? 1 : 0); }
            get { return PlayerPrefs.GetInt("BBreaker.options.sound", 1) > 0; }
        }
        public static bool AllowNotification
        {
            set {
                    PlayerPrefs.SetInt("BBreaker.options.notification", value ? 1 : 0);

                    // Also pushes the change to a live NotificationManager if one exists; the
                    // stored value is written either way.
                    if (NotificationManager.Instance)
                        NotificationManager.Instance.IsEnable = value;
                }
            get { return PlayerPrefs.GetInt("BBreaker.options.notification", 1) > 0; }
        }
        public static bool AudoSignIn
        {
            set { PlayerPrefs.SetInt("BBreaker.options.auto_signin", value ? 1 : 0); }
            get { return PlayerPrefs.GetInt("BBreaker.options.auto_signin", 1) > 0; }
        }
        public static bool Vibration
        {
            set { PlayerPrefs.SetInt("BBreaker.options.vibration", value ? 1 : 0); }
            get { return PlayerPrefs.GetInt("BBreaker.options.vibration", 0) > 0; }
        }
    }
}
