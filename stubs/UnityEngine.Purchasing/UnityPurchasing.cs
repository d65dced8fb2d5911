// Stand-in for Unity IAP's UnityPurchasing and its store (no billing): every purchase is answered unpaid unless a test marked the product paid.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;
using Stubs;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		private static readonly HashSet<string> s_paidForTest = new HashSet<string>();

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store(listener, builder.ProductIds);
			LaterFrame.Run(store.Initialize);
		}

		/// <summary>
		/// TEST ONLY: from now on (for the rest of the process) every purchase of productId is paid:
		/// it arrives through ProcessPurchase with a receipt, and a restore re-delivers it.
		/// Nothing outside tests may call this.
		/// </summary>
		public static void MarkPaidForTest(string productId)
		{
			s_paidForTest.Add(productId);
		}

		private class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private static int s_transactionCount;

			private readonly IStoreListener m_listener;
			private readonly ProductCollection m_products;

			public Store(IStoreListener listener, List<string> productIds)
			{
				m_listener = listener;
				Product[] products = new Product[productIds.Count];
				for (int i = 0; i < products.Length; i++)
				{
					products[i] = new Product(productIds[i]);
				}
				m_products = new ProductCollection(products);
			}

			public ProductCollection products
			{
				get { return m_products; }
			}

			public void Initialize()
			{
				Debug.Log("[IAP] Initialized with " + m_products.all.Length + " products.");
				m_listener.OnInitialized(this, this);
			}

			public void InitiatePurchase(Product product)
			{
				LaterFrame.Run(() =>
				{
					if (product != null && s_paidForTest.Contains(product.definition.id))
					{
						Deliver(product);
					}
					else
					{
						Debug.Log("[IAP] Purchase declined: " + (product != null ? product.definition.id : "null"));
						m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
				});
			}

			public T GetExtension<T>()
			{
				return (T)(object)this;
			}

			public void RestoreTransactions(Action<bool> callback)
			{
				LaterFrame.Run(() =>
				{
					Debug.Log("[IAP] Restore transactions.");
					foreach (Product product in m_products.all)
					{
						if (s_paidForTest.Contains(product.definition.id))
						{
							Deliver(product);
						}
					}
					callback(true);
				});
			}

			private void Deliver(Product product)
			{
				s_transactionCount++;
				string transactionId = "standin." + s_transactionCount;
				product.transactionID = transactionId;
				product.receipt = CrossPlatformValidator.Issue(product.definition.id, transactionId);
				product.hasReceipt = true;
				Debug.Log("[IAP] Purchase paid (test): " + product.definition.id + ", transaction " + transactionId);
				m_listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}
	}
}
