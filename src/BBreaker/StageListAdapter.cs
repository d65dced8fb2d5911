/*
 * Builds the vertical stage-select list: a reserved top row, then for each whole group of 20
 * levels a coloured header row followed by four rows of five stage buttons. StageListAdapter turns
 * the level count into StageListItemModel entries, and OSA creates and recycles
 * StageListItemViewsHolder instances. SetInfo then decides which child block a row shows and which
 * level each column gets. Groups are listed from the highest levels down, and m_rowList records
 * the list position of every stage row so ScrollToStage can map a level back to a row.
 */
using System;
using BBreaker.Data;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using NorlaZa.AlviRix.PBrick;
using DORRATO.Table;
using DORRATO.UI.Helper;
using System.Collections.Generic;

namespace BBreaker
{
    /// <summary>
    /// Plain data for one list row. For headers m_index is the group number; for stage rows it is
    /// the stage-row number counted from the top.
    /// </summary>
    public class StageListItemModel
    {
        public enum Mode {
            Group,
            Stage,
            Cross,
            Product,
            Reserved
        }

        public Mode m_mode;
        public int m_index;
        public string m_param;
        public Color m_color;

        public StageListItemModel(Mode mode, int index, string param, Color color) {
            m_mode = mode;
            m_index = index;
            m_param = param;
            m_color = color;
        }
    }
    

    public class StageListItemViewsHolder : BaseItemViewsHolder
    {
        StageListItemModel m_model;

        Transform m_stage;
        Transform m_group;
        Transform m_reserved;

        Text m_groupLabel;
        Image m_decoImage;

        Image m_starProgress;
        Text m_starLabel;

        /// <summary>
        /// Buttons of a stage row, sorted by name in CollectViews. SetInfo assigns levels by array
        /// position, so the child names fix the left-to-right order.
        /// </summary>
        StageColumn[] m_stageColumns;

        ProductInfo m_productInfo;

        public override void CollectViews() {
            base.CollectViews();
            m_stage = root.Find("Stage");
            m_group = root.Find("Group");
            m_reserved = root.Find("Reserved");
            // The prefab may lack a group block, in which case these lookups are skipped.
            if (m_group) {
                m_groupLabel = m_group.Find("Group Label").GetComponent<Text>();
                m_decoImage = m_group.Find("Deco").GetComponent<Image>();
                m_starLabel = m_group.Find("Progress Label").GetComponent<Text>();
                m_starProgress = m_starLabel.transform.Find("Progress").GetComponent<Image>();
            }
            if (m_stage) {
                m_stageColumns = m_stage.GetComponentsInChildren<StageColumn>(true);
                Array.Sort(m_stageColumns, (e1, e2) => string.CompareOrdinal(e1.name, e2.name));
            }
        }

        private string GetGroupKey(int stage) {
            return string.Format("STAGE_{0:n0}", stage);
        }

        /// <summary>
        /// Sums m_result over the 20 levels starting at startLevel, against a maximum of three per
        /// level, and shows the total as a fill amount and a label. Levels with no clear info add
        /// nothing. With ten levels cleared at 3 each, cur is 30, so the bar fills to 0.5 and the
        /// label reads 30/60.
        /// </summary>
        void ApplyStarCollections(int startLevel) {
            int cur = 0, max = 20 * 3;
            for (int i = 0; i < 20; ++i) {
                int level = startLevel + i;
                var clearInfo = PlayerManager.GetClearInfo(level);
                if (null != clearInfo)
                    cur += clearInfo.m_result;
            }

            float progress = (float)cur / (float)max;

            m_starProgress.fillAmount = progress;
            m_starLabel.text = string.Format("{0:n0}/{1:n0}", cur, max);
        }

        public void SetInfo(StageListItemModel model, System.Action<int> callback) {
            m_model = model;            
            // Each mode enables one of the three child blocks and hides the other two, because a
            // recycled holder keeps whatever was active for its previous row.
            if (m_model.m_mode == StageListItemModel.Mode.Reserved) {
                m_reserved.gameObject.SetActive(true);
                m_group.gameObject.SetActive(false);
                m_stage.gameObject.SetActive(false);
            }
            else if (m_model.m_mode == StageListItemModel.Mode.Group)
            {
                m_group.gameObject.SetActive(true);
                m_reserved.gameObject.SetActive(false);
                m_stage.gameObject.SetActive(false);

                // Headers are numbered from the top down to the lowest group, so index 4 shows
                // levels 81 to 100 and index 0 shows 1 to 20.
                int level = m_model.m_index * 20 + 1;

                m_groupLabel.color = m_model.m_color;
                m_groupLabel.text = TextTable.Localize("stage") + string.Format(" {0:n0} ~ {1:n0}", level, level + 19);

                m_decoImage.color = m_model.m_color;
                m_starProgress.color = m_model.m_color;

                ApplyStarCollections(level);
            }
            else
            {
                m_group.gameObject.SetActive(false);
                m_reserved.gameObject.SetActive(false);
                m_stage.gameObject.SetActive(true);

                // Rows alternate direction to form a snake path, counted down from the last whole
                // group of 20 as the headers are. With a max level of 100, odd row 1 gets levels
                // 91 to 95 from left to right, and even row 0 gets 100 down to 96.
                if (0 < (m_model.m_index % 2)) {
                    for (int i = 0; i < m_stageColumns.Length; ++i) {
                        // With max level 100 and row 3, the base is 100 - 5 - 15 + i = 80 + i, and
                        // the +1 below gives levels 81 to 85.
                        int level = SystemBehaviour<LevelManager>.Instance.GetMaxLevel(LevelData.Mode.Stage) / 20 * 20 - 5 - m_model.m_index * 5 + i;
                        m_stageColumns[i].gameObject.SetActive(true);
                        m_stageColumns[i].SetLevel(level + 1, callback, m_model.m_color);
                    }
                }
                else {
                    for (int i = 0; i < m_stageColumns.Length; ++i) {
                        // With max level 100 and row 2, the base is 5 + 95 - 10 - i, which gives
                        // levels 90 down to 86.
                        int level = 5 + (SystemBehaviour<LevelManager>.Instance.GetMaxLevel(LevelData.Mode.Stage) / 20 * 20 - 5) - m_model.m_index * 5 - i;
                        m_stageColumns[i].gameObject.SetActive(true);
                        m_stageColumns[i].SetLevel(level, callback, m_model.m_color);
                    }
                }
            }
        }
    }

    public class StageListAdapter : OSA<Com.TheFallenGames.OSA.CustomParams.BaseParamsWithPrefab, StageListItemViewsHolder>
    {
        /// <summary>
        /// Passed through SetInfo to every stage column's SetLevel.
        /// </summary>
        public System.Action<int> OnSelectCallback;

        List<Product> m_interstitialProducts = new List<Product>();

        public SimpleDataHelper<StageListItemModel> Data { get; private set; }

        protected override void Start() {
            Data = new SimpleDataHelper<StageListItemModel>(this, true);
            base.Start();

            m_interstitialProducts.Clear();
            SystemBehaviour<TableManager>.Instance.GetInstance<ProductTable>().GetInterstitialProducts(ref m_interstitialProducts);

            UpdateList();
        }

        /// <summary>
        /// List index of each stage row, in order of stage-row number. UpdateList fills it and
        /// ScrollToStage reads it.
        /// </summary>
        List<int> m_rowList = new List<int>();

        public void UpdateList() {
            m_rowList.Clear();

            var list = new List<StageListItemModel>();
            int row = 0;
            // Only whole groups of 20 are listed. A maximum of 105 gives five groups, and levels
            // above 100 get no row.
            int groupMax = SystemBehaviour<LevelManager>.Instance.GetMaxLevel(LevelData.Mode.Stage) / 20;
            list.Add(new StageListItemModel(StageListItemModel.Mode.Reserved, 0, null, Color.white));
            ++row;
            int brickColorIndex = 0;
            for (int group = 0, stageIndex = 0; group < groupMax; ++group) {
                // A header and its four stage rows share one colour, cycling through the
                // configured brick colours.
                var color = SystemBehaviour<Configure>.Instance.m_brickColors[brickColorIndex];
                brickColorIndex = (brickColorIndex + 1) % SystemBehaviour<Configure>.Instance.m_brickColors.Length;
                list.Add(new StageListItemModel(StageListItemModel.Mode.Group, groupMax - group - 1, null, color));
                ++row;
                for (int i = 0; i < 4; ++i, ++stageIndex) {
                    m_rowList.Add(row);
                    list.Add(new StageListItemModel(StageListItemModel.Mode.Stage, stageIndex, null, color));
                    ++row;
                }
            }
            // Replaces all rows with the freshly built array.
            Data.ResetItems(list.ToArray(), false);
        }
        
        protected override StageListItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new StageListItemViewsHolder();
            instance.Init(_Params.itemPrefab, itemIndex, true, true);
            return instance;
        }
       
        protected override void UpdateViewsHolder(StageListItemViewsHolder newOrRecycled)
        {
            var model = Data[newOrRecycled.ItemIndex];
            newOrRecycled.SetInfo(model, OnSelectCallback);
        }

        /// <summary>
        /// Maps a level to its stage row. Each row holds five levels and rows are numbered from the
        /// top, so with max level 100 (20 rows) stage 1 gives index 19 and stage 100 gives index 0.
        /// Levels above the listed range would give a negative index, which is clamped to the first
        /// row.
        /// </summary>
        public void ScrollToStage(int stage) {
            int rowCount = SystemBehaviour<LevelManager>.Instance.GetMaxLevel(LevelData.Mode.Stage) / 20 * 4;

            int index = rowCount - (stage - 1) / 5 - 1;
            index = Mathf.Max(0, index);
            if (index < m_rowList.Count) {
                // Targets the item two past the row, clamped to the last item. For stage 1 with
                // 100 levels, row 19 sits at list index 25; adding two gives 27, which is clamped
                // to 25 because the list holds 26 items.
                int itemIndex = Mathf.Min(Data.Count - 1, m_rowList[index] + 2);
                ScrollTo(itemIndex, 1f, 1f);
            }
        }
    }
}
