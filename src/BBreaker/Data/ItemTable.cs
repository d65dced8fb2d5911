/*
 * Defines an item row whose category and type strings are parsed to enums when Update runs, while
 * its icon, name and description are looked up again on each read; ItemTable can also return a row
 * at random.
 */
using System;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Table;
using UnityEngine;
namespace BBreaker.Data
{
    [Serializable]
    public class Item : Element
    {
        public string m_category;
        public string m_type;
        public string m_icon;
        public string m_nameTag;
        public string m_descTag;
        public int m_price;

        public ItemCategory Category { get; private set; }

        public ItemType Type { get; private set; }

        public Sprite Icon
        {
            get { return SystemBehaviour<IconTable>.Instance.GetIcon(m_icon, IconTable.Category.Icon); }
        }

        public String Name
        {
            get { return TextTable.Localize(m_nameTag); }
        }
        public String Desc
        {
            get { return TextTable.Localize(m_descTag); }
        }

        public override void Update()
        {
            base.Update();

            // A value that doesn't parse falls back to Unknown rather than failing.
            Category = Table.EnumParse(m_category, ItemCategory.Unknown);
            Type = Table.EnumParse(m_type, ItemType.Unknown);
        }
    }
    public class ItemTable : Table<Item>
    {
        public Item GetRandom()
        {
            // The integer Range excludes its upper bound, so indexes run from 0 to Count-1.
            return m_tables[UnityEngine.Random.Range(0, m_tables.Count)];
        }
    }
}
