/*
 * Maps a play mode to its serialized level info and loads that mode's level assets from Resources,
 * keeping only the most recently loaded one. LoadLevel builds the path from the info's source
 * folder and the numbered file name, unloads the previous asset, then loads and holds the new one.
 */
using System;

using UnityEngine;

using NorlaZa.AlviRix.PBrick;

using DORRATO.Generic;

namespace BBreaker
{
    public class LevelManager : SystemBehaviour<LevelManager>
    {
        [Serializable]
        public class LevelInfo
        {
            public int m_maxLevel;
            public string m_srcLocation;
        }

        public LevelInfo m_stageInfo;
        public LevelInfo m_classicInfo;
        public LevelInfo m_100Info;

        private NorlaZa.AlviRix.PBrick.LevelData m_latestData = null;

        protected override void OnAwakeSingleton()
        {
            base.OnAwakeSingleton();
        }

        public override void Initialize(System.Action<bool> callback)
        {
        }

        /// <summary>
        /// Only Stage, Classic and Ball100 have an info; any other mode, such as Multi, yields
        /// null.
        /// </summary>
        private LevelInfo GetInfo(NorlaZa.AlviRix.PBrick.LevelData.Mode mode)
        {
            switch (mode) {
                case NorlaZa.AlviRix.PBrick.LevelData.Mode.Stage: {
                    return m_stageInfo;
                }

                case NorlaZa.AlviRix.PBrick.LevelData.Mode.Classic: {
                    return m_classicInfo;
                }

                case NorlaZa.AlviRix.PBrick.LevelData.Mode.Ball100: {
                    return m_100Info;
                }
            }

            return null;
        }

        public NorlaZa.AlviRix.PBrick.LevelData LoadLevel(NorlaZa.AlviRix.PBrick.LevelData.Mode mode, int level)
        {
            DORRATO.Log.Trace("Load level - mode: " + mode.ToString() + ", level: " + level);
            LevelInfo info = this.GetInfo(mode);
            // With m_srcLocation "stage" and level 12 the path becomes
            // "Level/stage/level_0000012".
            string path = string.Format("Level/{0}/{1}", info.m_srcLocation, NorlaZa.AlviRix.PBrick.LevelData.MakeFileName(level));

            // The earlier asset is unloaded before the next load, so this manager keeps only the
            // newest returned LevelData loaded.
            if (null != m_latestData) {
                Resources.UnloadAsset(m_latestData);
                m_latestData = null;
            }

            m_latestData = Resources.Load<NorlaZa.AlviRix.PBrick.LevelData>(path);
            return m_latestData;
        }

        public bool IsAvailableLevel(NorlaZa.AlviRix.PBrick.LevelData.Mode mode, int level)
        {
            LevelInfo info = this.GetInfo(mode);
            // Only an upper bound is checked, so level 0 or a negative level also counts as
            // available.
            return level <= info.m_maxLevel;
        }

        public int GetMaxLevel(NorlaZa.AlviRix.PBrick.LevelData.Mode mode)
        {
            switch (mode) {
                case NorlaZa.AlviRix.PBrick.LevelData.Mode.Stage: {
                    return m_stageInfo.m_maxLevel;
                }

                case NorlaZa.AlviRix.PBrick.LevelData.Mode.Classic: {
                    return m_classicInfo.m_maxLevel;
                }

                case NorlaZa.AlviRix.PBrick.LevelData.Mode.Ball100: {
                    return m_100Info.m_maxLevel;
                }
            }

            // Modes without an info give 0 here, where GetInfo gives null.
            return 0;
        }
    }
}
