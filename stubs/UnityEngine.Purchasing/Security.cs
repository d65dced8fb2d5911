// Stand-in for Unity IAP's UnityEngine.Purchasing.Security receipt validation and its generated tangle files: accepts only receipts the stand-in store issued.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message)
		{
		}
	}

	public class CrossPlatformValidator
	{
		private static readonly Dictionary<string, IPurchaseReceipt> s_issued = new Dictionary<string, IPurchaseReceipt>();

		/// <summary>
		/// The keys and bundle id are ignored; Unity IAP validates receipts with them.
		/// </summary>
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
		}

		/// <summary>
		/// Accepts only receipts Issue made in this process; Unity IAP checks the receipt's
		/// signature against the keys instead.
		/// </summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			IPurchaseReceipt receipt;
			if (unityIAPReceipt == null || !s_issued.TryGetValue(unityIAPReceipt, out receipt))
			{
				throw new IAPSecurityException("The receipt was not issued by the store.");
			}
			return new IPurchaseReceipt[] { receipt };
		}

		/// <summary>
		/// Called by the stand-in store: makes a receipt in Unity IAP's form and remembers it.
		/// </summary>
		internal static string Issue(string productId, string transactionId)
		{
			bool apple = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;
			string receipt = JsonConvert.SerializeObject(new
			{
				Store = apple ? AppleAppStore.Name : GooglePlay.Name,
				TransactionID = transactionId,
				Payload = productId
			});
			s_issued[receipt] = new Receipt(productId, DateTime.UtcNow, transactionId);
			return receipt;
		}

		private class Receipt : IPurchaseReceipt
		{
			public Receipt(string productID, DateTime purchaseDate, string transactionID)
			{
				this.productID = productID;
				this.purchaseDate = purchaseDate;
				this.transactionID = transactionID;
			}

			public string productID { get; private set; }
			public DateTime purchaseDate { get; private set; }
			public string transactionID { get; private set; }
		}
	}

	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}
