/*
 * Ordered list of product lines, looked up by position or by name.
 */
using System;
using System.Collections;

namespace SolnoRa.LiveUpdate.Common
{
	[Serializable]
	public class ProductLineCollection : CollectionBase
	{
		public ProductLine Add(ProductLine productLine)
		{
			InnerList.Add(productLine);
			return productLine;
		}

		public ProductLine this[int index]
		{
			get { return InnerList[index] as ProductLine; }
		}

		/// <summary>
		/// The product line with the given name, or null.
		/// </summary>
		public ProductLine this[string name]
		{
			// Scans in insertion order for an exact, case-sensitive name. When names repeat, the
			// first match wins, and a missing name gives null.
			get
			{
				foreach (ProductLine productLine in InnerList)
				{
					if (productLine.Name == name)
						return productLine;
				}
				return null;
			}
		}
	}
}
