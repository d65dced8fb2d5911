// Stand-in for Unity IAP's Product and ProductCollection (no store): ids, a placeholder price and the receipt of a purchase.

namespace UnityEngine.Purchasing
{
	public class Product
	{
		internal Product(string id)
		{
			definition = new ProductDefinition(id);
			// Unity IAP's own fake store prices every product this way.
			metadata = new ProductMetadata("$0.01");
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool hasReceipt { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id)
		{
			this.id = id;
		}

		public string id { get; private set; }
	}

	public class ProductMetadata
	{
		internal ProductMetadata(string localizedPriceString)
		{
			this.localizedPriceString = localizedPriceString;
		}

		public string localizedPriceString { get; private set; }
	}

	public class ProductCollection
	{
		private readonly Product[] m_products;

		internal ProductCollection(Product[] products)
		{
			m_products = products;
		}

		public Product[] all
		{
			get { return m_products; }
		}

		public Product WithID(string id)
		{
			foreach (Product product in m_products)
			{
				if (product.definition.id == id)
				{
					return product;
				}
			}
			return null;
		}
	}
}
