/*
 * Binds a shop product to its UI widgets and runs the purchase flow for it. SetProduct stores the
 * product and calls UpdateData, which fills the icon, bonus label, payment icon, price, reward
 * slots and plus signs, then OnUpdateLanguage for the name and description. Start loads a product
 * from the product table by m_productId, but only if nothing has set one yet. OnPurchase either
 * hands the product to OnPurchaseCallback or starts an in-app purchase. That purchase ends in
 * OnPurchsed, which grants the rewards through SupplyPurchasedProduct.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Sound;
using DORRATO.Table;
using DORRATO.UI;
using DORRATO.UI.Helper;

namespace BBreaker
{
    public class ProductInfo : MonoBehaviour
    {
        // Inspector values
        public string m_productId;
        public Image m_iconImage;
        public Text m_nameText;
        public GameObject m_bonusGroup;
        public Text m_bonusText;
        public Text m_descText;
        public Image m_paymentTypeImage;
        public Text m_priceText;
        /// <summary>
        /// Plus signs placed between reward slots; UpdateData shows only as many as there are gaps
        /// between visible rewards.
        /// </summary>
        public GameObject[] m_plusIndicators;

        /// <summary>
        /// One widget per reward slot, matched by index to Product.Products.
        /// </summary>
        public RewardInfo[] m_elements;
        public Button m_purchaseButton;

        public BBreaker.Data.Product Product { get; private set; }

        /// <summary>
        /// When set, OnPurchase passes the product here and does not buy it through the store
        /// itself.
        /// </summary>
        public Action<BBreaker.Data.Product> OnPurchaseCallback;

        #region MonoBehaviour-Callback

        void Start()
        {
            // A product set by SetProduct before Start runs takes precedence over the one named by
            // m_productId.
            if (this.Product == null && !string.IsNullOrEmpty(this.m_productId))
            {
                var product = SystemBehaviour<DORRATO.Table.TableManager>.Instance.GetInstance<BBreaker.Data.ProductTable>().Find<BBreaker.Data.Product>(this.m_productId);
                if (product != null)
                {
                    this.SetProduct(product);
                }
            }
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }

        #endregion

        #region Language

        /// <summary>
        /// Needs Product to be set, since it reads Name and Desc without a null check.
        /// </summary>
        protected virtual void OnUpdateLanguage()
        {
            if (m_nameText)
            {
                m_nameText.text = this.Product.Name;
            }

            if (this.m_descText)
            {
                this.m_descText.text = this.Product.Desc;
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Needs Product to be set. It is called from SetProduct, so every new product refreshes
        /// all widgets in this order.
        /// </summary>
        protected virtual void UpdateData()
        {
            if (this.m_iconImage)
            {
                this.m_iconImage.sprite = null;
                this.m_iconImage.sprite = this.Product.Icon;
                // Resizes the image to the sprite's own pixel size, so icons of different sizes
                // keep their proportions.
                this.m_iconImage.SetNativeSize();
            }

            if (this.m_bonusGroup)
            {
                // A positive bonus rate wins over the tag, and the group is hidden only when
                // neither is present. For example, a rate of 0.25 is shown as a plus sign and 25
                // percent with no decimals.
                if (this.Product.m_bonusRate > 0f)
                {
                    this.m_bonusGroup.SetActive(true);
                    if (this.m_bonusText)
                    {
                        this.m_bonusText.text = string.Format("+{0:P0}", this.Product.m_bonusRate);
                    }
                }
                else if (!string.IsNullOrEmpty(this.Product.m_tag))
                {
                    this.m_bonusGroup.SetActive(true);
                    if (this.m_bonusText)
                    {
                        this.m_bonusText.text = this.Product.m_tag;
                    }
                }
                else
                {
                    this.m_bonusGroup.SetActive(false);
                }
            }

            if (this.m_paymentTypeImage)
            {
                // In-app purchases show no currency icon. Any other payment type looks up its icon
                // by the lower-cased name of the enum value.
                if (this.Product.Payment == BBreaker.Data.PaymentType.IAP)
                {
                    this.m_paymentTypeImage.gameObject.SetActive(false);
                }
                else
                {
                    this.m_paymentTypeImage.gameObject.SetActive(true);
                    this.m_paymentTypeImage.sprite = SystemBehaviour<IconTable>.Instance.GetIcon(this.Product.Payment.ToString().ToLower(), IconTable.Category.Icon);
                }
            }

            if (this.m_priceText)
            {
                if (this.Product.Payment == BBreaker.Data.PaymentType.IAP)
                {
                    // The store price and the ownership check are only used once the IAP manager
                    // is initialized.
                    if (SystemBehaviour<IAPManager>.Instance.IsInitialized)
                    {
                        // A non-consumable the player already owns shows the localized "purchased"
                        // text and its button is disabled, so it can't be bought twice.
                        if (SystemBehaviour<IAPManager>.Instance.HasNonConsumable(Product))
                        {
                            this.m_priceText.text = TextTable.Localize("purchased");
                            this.m_purchaseButton.SetInteractable(false);
                        }
                        else
                        {
                            this.m_priceText.text = this.Product.Price;
                            this.m_purchaseButton.SetInteractable(true);
                        }
                    }
                    else
                    {
                        // Without the store, the table value is shown as dollars with up to two
                        // decimals. For example, 1.5 becomes "$1.5" and 1.99 becomes "$1.99".
                        this.m_priceText.text = string.Format("${0:#.##}", this.Product.m_paymentValue);
                        this.m_purchaseButton.SetInteractable(true);
                    }
                }
                else
                {
                    // Other currencies show a whole number with group separators, such as 1500 as
                    // "1,500".
                    this.m_priceText.text = string.Format("{0:n0}", this.Product.m_paymentValue);
                    this.m_purchaseButton.SetInteractable(true);
                }
            }

            int cnt = 0;
            int visibleCnt = 0;
            // Product.Products must have at least as many entries as m_elements. A null entry
            // hides that slot.
            for (; cnt < this.m_elements.Length; cnt++)
            {
                var reward = this.Product.Products[cnt];
                if (reward == null)
                {
                    this.m_elements[cnt].gameObject.SetActive(false);
                }
                else
                {
                    visibleCnt++;
                    this.m_elements[cnt].gameObject.SetActive(true);
                    this.m_elements[cnt].SetReward(reward);
                }
            }

            for (int i = 0; i < this.m_plusIndicators.Length; i++)
            {
                // Indicator i is shown only while i < visibleCnt - 1. For example, three visible
                // rewards show indicators 0 and 1, and one reward shows none.
                this.m_plusIndicators[i].SetActive(i < (visibleCnt - 1));
            }

            // Text runs last, so subclasses that override it see the other widgets already
            // updated.
            this.OnUpdateLanguage();
        }

        #endregion

        public void SetProduct(BBreaker.Data.Product product)
        {
            this.Product = product;
            this.UpdateData();
        }

        /// <summary>
        /// Grants each non-null reward, then saves once after all of them. The callback is attached
        /// only to the reward message, so it is never called when the product has no rewards.
        /// </summary>
        void SupplyPurchasedProduct(BBreaker.Data.Product product, System.Action callback = null)
        {
            var rewards = new System.Collections.Generic.List<Data.Reward>();

            for (int i = 0; i < product.Products.Length; i++)
            {
                var r = product.Products[i];
                if (r != null)
                {
                    rewards.Add(r);
                    PlayerManager.AddReward(r);
                }
            }
            PlayerManager.Save();

            if (0 < rewards.Count)
            {
                var rw = SingletonBehaviour<UIManager>.Instance.Open<UIRewardMessage>("RewardMessage", rewards.ToArray());
                rw.OnClosedCallback = callback;
            }
        }

        /// <summary>
        /// The progress indicator is hidden on both success and failure. Only a success grants the
        /// rewards and broadcasts the purchase message.
        /// </summary>
        void OnPurchsed(BBreaker.Data.Product product, bool result)
        {
            SingletonBehaviour<UIManager>.Instance.ShowProgress(false);

            if (result)
            {
                this.SupplyPurchasedProduct(product);
                EventMessenger.Broadcast(Message.InAppPurchased, MessengerMode.DONT_REQUIRE_LISTENER); // PlayerInfo Update
            }
        }

        public void OnPurchase()
        {
            // Even when OnPurchaseCallback is set, the purchase is refused with a message while
            // IAP is not initialized.
            if (!SystemBehaviour<IAPManager>.Instance.IsInitialized)
            {
                DORRATO.UI.UIManager.MessageBox("noti", "no_internet_connection");
                return;
            }
            if (this.OnPurchaseCallback != null)
            {
                this.OnPurchaseCallback(this.Product);
            }
            else
            {
                // The progress indicator appears only when the store accepts the request.
                // OnPurchsed hides it again.
                if (SystemBehaviour<IAPManager>.Instance.DoPurchase(this.Product, this.OnPurchsed))
                {
                    SingletonBehaviour<UIManager>.Instance.ShowProgress(true);
                }
            }
        }
    }
}
