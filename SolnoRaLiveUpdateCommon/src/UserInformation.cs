using System;
using System.Collections;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// What a customer has installed, sent with each request for available updates.
	/// </summary>
	[Serializable]
	public class UserInformation
	{
		private ProductInformationCollection _installedProducts = new ProductInformationCollection();

		public ProductInformationCollection InstalledProducts
		{
			get { return _installedProducts; }
		}
	}

	[Serializable]
	public class ProductInformationCollection : CollectionBase
	{
		public ProductInformation Add(ProductInformation product)
		{
			InnerList.Add(product);
			return product;
		}

		public ProductInformation this[int index]
		{
			get { return InnerList[index] as ProductInformation; }
		}

		/// <summary>
		/// The product with the given name, or null.
		/// </summary>
		public ProductInformation this[string name]
		{
			get
			{
				foreach (ProductInformation product in InnerList)
				{
					if (product.Name == name)
						return product;
				}
				return null;
			}
		}
	}
}
