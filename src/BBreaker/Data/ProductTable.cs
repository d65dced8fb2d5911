/*
 * Describes shop product rows and the table that lists them. Update parses category, payment and
 * store product type, and packs up to three reward slots into Products. ProductTable sorts rows by
 * m_order once in Initialize, so the lists it builds later keep that order. Price depends on a
 * store product assigned at runtime, and IAPCode depends on the running platform.
 */
using System;
using System.Collections.Generic;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Table;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BBreaker.Data
{
    [Serializable]
    public class Product : Element
    {
        /// <summary>
        /// Size of Products, matching the three fixed sets of reward columns on each row.
        /// </summary>
        public const int MAX_PRODUCT = 3;

        public string m_category;
        public int m_order;
        public string m_tag;
        public string m_icon;
        public string m_nameTag;
        public string m_descTag;
        public int m_maxPurchase;
        public string m_paymentType;
        public double m_paymentValue;
        public string m_iapType;
        public string m_googleCode;
        public string m_iosCode;
        public string m_product1Type;
        public string m_product1Value;
        public int m_product1Count;
        public string m_product2Type;
        public string m_product2Value;
        public int m_product2Count;
        public string m_product3Type;
        public string m_product3Value;
        public int m_product3Count;
        public float m_bonusRate;

        private Sprite m_iconSprite;

        public ProductCategory Category { get; private set; }
        public PaymentType Payment { get; private set; }

        /// <summary>
        /// Assigned from outside once store products are known; Price reports "UNKNOWN" while it is
        /// null.
        /// </summary>
        public UnityEngine.Purchasing.Product IAPProduct { get; set; }
        public ProductType IAPProductType { get; private set; }
        public string Price { get { return IAPProduct == null ? "UNKNOWN" : IAPProduct.metadata.localizedPriceString; } }

        public Reward[] Products { get; private set; }

        public Sprite Icon
        {
            get { return SystemBehaviour<IconTable>.Instance.GetIcon(m_icon, IconTable.Category.Shop); }
        }

        public String Name
        {
            get { return TextTable.Localize(m_nameTag); }
        }
        public String Desc
        {
            get { return TextTable.Localize(m_descTag); }
        }
        public string IAPCode
        {
            get
            {
                // iOS players get the iOS code; every other platform, the editor included, gets
                // the Google code.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                    return m_iosCode;
                else
                    return m_googleCode;
            }
        }

        public override void Update()
        {
            base.Update();

            Category = Table.EnumParse(m_category, ProductCategory.Unknown);
            Payment = Table.EnumParse(m_paymentType, PaymentType.Unknown);
            // Unlike the other parses, an unparsed store type defaults to Consumable.
            IAPProductType = Table.EnumParse(m_iapType, ProductType.Consumable);

            // Filled slots are packed to the front. If only slots 1 and 3 are set, Products holds
            // them at indexes 0 and 1 and index 2 stays null, so readers must skip nulls.
            int index = 0;
            Products = new Reward[MAX_PRODUCT];

            if (!string.IsNullOrEmpty(m_product1Type))
                Products[index++] = new Reward(m_product1Type, m_product1Value, m_product1Count);

            if (!string.IsNullOrEmpty(m_product2Type))
                Products[index++] = new Reward(m_product2Type, m_product2Value, m_product2Count);

            if (!string.IsNullOrEmpty(m_product3Type))
                Products[index++] = new Reward(m_product3Type, m_product3Value, m_product3Count);

        }
    }

    public class ProductTable : Table<Product>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Ascending by m_order, so rows with orders 3, 1, 2 come out as 1, 2, 3.
            m_tables.Sort((a, b) => { return a.m_order - b.m_order; });
        }

        /// <summary>
        /// Clears the caller's list and refills it, so one list can be reused; the list returned is
        /// that same object.
        /// </summary>
        public List<Product> GetList(ProductCategory category, ref List<Product> list)
        {
            list.Clear();
            for (int i = 0; i < m_tables.Count; i++)
                if (category == m_tables[i].Category)
                    list.Add(m_tables[i]);

            return list;
        }

        // 광고 제거 상품 리스트
        public List<Product> GetInterstitialProducts(ref List<Product> list)
        {
            list.Clear();

            for (int i = 0; i < m_tables.Count; i++)
            {
                var e = m_tables[i];
                // Only packages with no purchase limit (zero or less) count here.
                if (e.Category == ProductCategory.Package && e.m_maxPurchase <= 0)
                    list.Add(e);
            }

            // This is the reverse of the table order, with the highest m_order first.
            list.Sort((Product a, Product b) => { return b.m_order - a.m_order; });

            return list;
        }
    }
}
