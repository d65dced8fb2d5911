/*
 * Feeds every row of the item table into an OSA scrolling list and binds each visible row to its
 * item. The data helper is created before base.Start and filled after it. OSA then creates or
 * recycles views holders as rows come into view, and UpdateViewsHolder pushes the item at that
 * holder's index into the row's ItemInstanceInfo.
 */
using BBreaker.Data;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Core;
using System.Collections.Generic;
using DORRATO.Table;

namespace BBreaker
{
	public class ItemInfoViewsHolder : BaseItemViewsHolder
	{
        public ItemInstanceInfo m_itemInfo;

        public Com.TheFallenGames.OSA.Util.ExpandCollapseOnClick m_expandOnCollapseComponent;

        public override void CollectViews() {
            base.CollectViews();
            // Looked up once per views holder, so a recycled row reuses the same component and
            // only has SetItem called again.
            m_itemInfo = root.GetComponent<ItemInstanceInfo>();
        }
    }

    public class ItemInfoListAdapter : OSA<Com.TheFallenGames.OSA.CustomParams.BaseParamsWithPrefab, ItemInfoViewsHolder>
    {
        public SimpleDataHelper<Item> Data { get; private set; }

        protected override void Start() {
            Data = new SimpleDataHelper<Item>(this, true);
            base.Start();
            var list = new List<Item>();
            list.AddRange(TableManager.Instance.GetInstance<BBreaker.Data.ItemTable>().m_tables);
            Data.InsertItems(0, list, false);
        }

        protected override ItemInfoViewsHolder CreateViewsHolder(int itemIndex) {
			var instance = new ItemInfoViewsHolder();
			instance.Init(_Params.itemPrefab, itemIndex, true, true);
			return instance;
		}

        protected override void UpdateViewsHolder (ItemInfoViewsHolder newOrRecycled)
        {
            var model = Data[newOrRecycled.ItemIndex];
            newOrRecycled.m_itemInfo.SetItem(model);
        }
    }
}
