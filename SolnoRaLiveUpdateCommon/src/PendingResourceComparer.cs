using System;
using System.Collections;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Orders resources by ReleaseDate (Date), then by Id so that distinct resources never
	/// compare equal; Descending reverses the order.
	/// </summary>
	public class PendingResourceComparer : IComparer
	{
		private PendingResourceSortBy _sort;
		private PendingResourceSortOrder _order;

		public PendingResourceComparer(PendingResourceSortBy sort, PendingResourceSortOrder order)
		{
			_sort = sort;
			_order = order;
		}

		public int Compare(object x, object y)
		{
			PendingResource a = x as PendingResource, b = y as PendingResource;
			int result = 0;
			if (_sort == PendingResourceSortBy.Date)
				result = a.ReleaseDate.CompareTo(b.ReleaseDate);
			if (result == 0)
				result = String.CompareOrdinal(a.Id, b.Id);
			return _order == PendingResourceSortOrder.Descending ? -result : result;
		}
	}
}
