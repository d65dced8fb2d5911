using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using DORRATO;
using DORRATO.Generic;
using DORRATO.Table;
using DORRATO.UI;

namespace BBreaker
{
    /// <summary>
    /// In-App Purchase Manager responsible for the processing of In-app purchasing products.
    /// </summary>
    public class IAPManager : SystemBehaviour<IAPManager>, IStoreListener
    {
        private IStoreController m_controller;
        private IExtensionProvider m_extensionProvider;
        private System.Action<bool> m_initCallback;

        /// <summary>
        /// Flag to check if initialized
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// This function initializes In-App Purchase Service.
        /// </summary>
        public override void Initialize(System.Action<bool> callback)
        {
            m_initCallback = callback;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // Product initialization
            foreach (Data.Product ele in DORRATO.Generic.SystemBehaviour<TableManager>.Instance.GetInstance<Data.ProductTable>().m_tables)
            {
                // Register purchasable products
                if (ele.Payment == Data.PaymentType.IAP)
                {
                    // Only consumable and non-consumable IAP entries are registered; any other
                    // product type is skipped.
                    if (ele.IAPProductType == UnityEngine.Purchasing.ProductType.Consumable)
                    {
                        builder.AddProduct(ele.m_id, UnityEngine.Purchasing.ProductType.Consumable,
                            new IDs()
                            {
                                { ele.m_googleCode, GooglePlay.Name },
                                { ele.m_iosCode, AppleAppStore.Name }
                            });
                    }
                    else if (ele.IAPProductType == UnityEngine.Purchasing.ProductType.NonConsumable)
                    {
                        builder.AddProduct(ele.m_id, UnityEngine.Purchasing.ProductType.NonConsumable,
                            new IDs()
                            {
                                { ele.m_googleCode, GooglePlay.Name },
                                { ele.m_iosCode, AppleAppStore.Name }
                            });
                    }
                }
            }

            // Initialization runs asynchronously and finishes in OnInitialized or
            // OnInitializeFailed, both of which call the stored callback.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Callback after the initialization is completed.
        /// </summary>
        /// <param name="controller">There is a participation for the product.</param>
        /// <param name="extensions">List of participating products.</param>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)

        {
            Log.Trace("Initialized - IAP Manager");
            m_controller = controller;
            m_extensionProvider = extensions;

            foreach (var ele in m_controller.products.all)
            {
                // Each store product is linked back to its table entry so DoPurchase can pass the
                // entry's IAPProduct.
                Data.Product product = DORRATO.Generic.SystemBehaviour<TableManager>.Instance.GetInstance<Data.ProductTable>().Find<Data.Product>(ele.definition.id);
                if (null != product)
                {
                    product.IAPProduct = ele;
                }
            }

            IsInitialized = true;
            // The init callback is called directly, so it must be set by Initialize before the
            // store reports back.
            m_initCallback(true);

            EventMessenger.Broadcast(Message.InitializedIAP, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        /// <summary>
        /// Callback in case of initialization failure.
        /// </summary>
        /// <param name="error">The cause of the failure.</param>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Log.Warning("Initialize Failed - IAP Manager\n" + error.ToString());
            IsInitialized = false;
            m_initCallback(false);
        }

        #region purchase processes
        private Data.Product m_purchaseProduct;
        private System.Action<Data.Product, bool> m_purchaseCallback;

        private void OnPurchased(Product product, bool result)
        {
            if (null != m_purchaseCallback)
            {
                if (result)
                {
                    // Analytics are recorded only for successful purchases, and only when a
                    // purchase was requested through DoPurchase.
                    SystemBehaviour<AnalyticsManagecr>.Instance.InAppPurchase(product);
                }

                m_purchaseCallback(m_purchaseProduct, result);
                // The pending request is cleared after one result, so a later callback for the
                // same purchase does nothing.
                m_purchaseProduct = null;
                m_purchaseCallback = null;
            }
        }

        /// <summary>
        /// Callback after the purchase process is completed.
        /// </summary>
        /// <param name="args">Purchasing event parameters.</param>
        /// <returns>
        /// Purchase processing results.
        /// Returns Complete if the transaction is completed normally, and returns Pendging if the transaction is incomplete.
        /// </returns>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool validPurchase = true;

            // The receipt is checked locally against the bundled tangle data and the app
            // identifier; a mismatch throws IAPSecurityException.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, result has one entry per product ID.
                var result = validator.Validate(args.purchasedProduct.receipt);
                Log.Trace("Receipt is valid. Contents:");

                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Log.Trace("productId: " + productReceipt.productID +
                        ", Date: " + productReceipt.purchaseDate +
                        ", transactionId: " + productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException e)
            {
                Debug.Log("Invalid receipt, not unlocking content: " + e.Message);
                validPurchase = false;
            }

            // The caller is notified before delivery is queued; a purchase that arrives with no
            // pending request is only queued below.
            OnPurchased(args.purchasedProduct, validPurchase);

            // delay process package delivery
            if (validPurchase && false == UIShop.IsOpen)
            {
                UIShop.AddDelayedProcessed(args.purchasedProduct);
            }

            // Complete is returned even when the receipt is invalid, so the store does not send
            // that transaction again.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Callback if the purchase process fails.
        /// </summary>
        /// <param name="product">Desired product to purchase.</param>
        /// <param name="p">The cause of the failure.</param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason p)
        {
            UIManager.Instance.ShowProgress(false, false);
            // The failure reason becomes a message key, for example iap_error_usercancelled. The
            // caller is told only after the box is confirmed.
            UIManager.MessageBox("noti", "iap_error_" + p.ToString().ToLower(), () =>
            {
                OnPurchased(product, false);
            }, "confirm");
        }
        #endregion

        #region request for purchase
        private IEnumerator EmulatePurchase(Data.Product productRef, System.Action<Product, bool> callback)
        {
            yield return new WaitForSeconds(0.5f);

            // The product is looked up by table id, so this needs the controller to be
            // initialized.
            Product product = m_controller.products.WithID(productRef.m_id);

            callback(product, true);
        }

        /// <summary>
        /// This function makes a request for purchase.
        /// </summary>
        /// <param name="product">The desired product to purchase.</param>
        /// <param name="callback">Callback function for the purchase result.</param>
        /// <returns></returns>
        public bool DoPurchase(BBreaker.Data.Product product, System.Action<BBreaker.Data.Product, bool> callback)
        {
            if (product.Payment != Data.PaymentType.IAP)
            {
                return false;
            }

            m_purchaseProduct = product;
            m_purchaseCallback = callback;

            // Assumes the controller is initialized and IAPProduct has been linked; the result
            // arrives through ProcessPurchase or OnPurchaseFailed.
            m_controller.InitiatePurchase(product.IAPProduct);

            return true;
        }

        /// <summary>
        /// This function resends the history of the product that has already been purchased.
        /// </summary>
        /// <param name="callback">Processing result callback event </param>
        /// <returns></returns>
        public bool RestorePurchases(System.Action<bool> callback)
        {
            if (!IsInitialized)
            {                
                Log.Trace("RestorePurchases FAIL. Not initialized.");
                // This returns true without ever calling the callback, so callers cannot tell this
                // case apart from a started restore.
                return true;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Log.Trace("RestorePurchases started ...");

                IAppleExtensions apple = m_extensionProvider.GetExtension<IAppleExtensions>();

                // Restored transactions come back through ProcessPurchase; this callback only
                // reports whether the restore request finished.
                apple.RestoreTransactions((result) =>
                {
                    Log.Trace("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                    callback(result);
                });

                return true;
            }

            Log.Trace("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            return false;
        }

        /// <summary>
        /// This function requests a non-consumable product.
        /// </summary>
        /// <param name="product">In-app purchase product object</param>
        /// <returns>The processing result to purchase already issued receipts. Returns false if no receipt is identified.</returns>
        public bool HasNonConsumable(Data.Product product)
        {
            // exception reject
            if (null == product)
            {
                return false;
            }

            // Exception handling
            if (!IsInitialized ||
                product.IAPProductType != UnityEngine.Purchasing.ProductType.NonConsumable)
            {
                return false;
            }

            // Check the receipt
            Product p = m_controller.products.WithID(product.m_id);
            // For a non-consumable, a present receipt is treated as ownership.
            if (null != p && p.hasReceipt)
            {
                Log.Trace(product.m_id + " - transactionID: " + p.transactionID);
                return true;
            }

            return false;
        }
        #endregion
    }   // public class IAPManager : SystemBehaviour<IAPManager>
}   // namespace BBreaker
