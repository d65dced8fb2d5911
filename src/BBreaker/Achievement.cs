/*
 * Serializable achievement entry with a name, goal points and per-platform ids; Id returns the iOS
 * id on iPhone players and the Android id on any other platform.
 */
using System;
using UnityEngine;

namespace BBreaker
{
    [Serializable]
    public class Achievement
    {
        public string m_name;
        public int m_goalPoint;

        public string m_iosId;
        public string m_androidId;

        public bool IsCompleted { get; set; }

        public string Id
        {
            get { return Application.platform == RuntimePlatform.IPhonePlayer ? m_iosId : m_androidId; }
        }
    }
}
