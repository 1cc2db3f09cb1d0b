/*
 * Ordered list of pending resources that can share one Storage; adding an item or calling
 * SetStorage passes that storage to the items. Lookup by id returns the first match or null, and
 * Remove by id deletes the last match. Clone and Sort both replace items with copies made by
 * PendingResource.Clone.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Summary description for PendingResourceCollection.
	/// </summary>
	/// 
	[Serializable]
	public class PendingResourceCollection:ReadOnlyCollectionBase
	{
		private Storage _storage;

		public PendingResourceCollection()		
		{			
		}

		public PendingResourceCollection(Storage storage)	
		{
			_storage = storage;
		}

		public PendingResourceCollection Clone()
		{
			// Items whose Clone throws are left out of the copy.
			PendingResourceCollection cloneCollection = new PendingResourceCollection(_storage);

			for (int i=0;i<this.Count;i++)
			{
				try
				{
					cloneCollection.Add(this[i].Clone());
				}
				catch{}
			}

			return cloneCollection;
		}
		
		
		public void Clear()
		{
			InnerList.Clear();
		}
		public PendingResource Add(PendingResource item)
		{
			// If the collection has no storage of its own, the item's storage stays as it was.
			if (_storage!=null)
			{
				item.SetStorage(_storage);
			}

			InnerList.Add(item);
			return item;
		}

		/// <summary>
		/// Searches from the end, so with duplicate ids only the last one is removed; an unknown id
		/// does nothing.
		/// </summary>
		public void Remove(string id)
		{
			for (int i=this.Count-1; i>=0;i--)
			{
				if(this[i].Id==id)
				{
					RemoveAt(i);
					return;
				}
			}
		}

		public void RemoveAt(int index)
		{
			InnerList.RemoveAt(index);
		}

		public PendingResource this[int index]
		{
			get{return InnerList[index] as PendingResource;}
		}

		public PendingResource this[string id]
		{
			get
			{
				PendingResource resource=null;
				//search and return existing content without changing collection enumerator
				foreach (PendingResource c in this)
				{
					if (c.Id==id)
					{
						resource=c;
						break;
					}
				}
				return resource;
			}
		}

		/// <summary>
		/// Rebuilds the list from clones ordered by the comparer; every item is kept.
		/// </summary>
		public void Sort(PendingResourceSortBy sort, PendingResourceSortOrder order)
		{
			// After sorting, the collection holds clones, so references obtained earlier point to
			// objects no longer in it. An exception from Clone stops the sort before the list is
			// cleared.
			ArrayList collection = new ArrayList();

			PendingResource item;
			foreach (PendingResource resource in this)
			{
				item = resource.Clone();
				try
				{
					collection.Add(item);
				}
				catch(Exception){}
			}
			collection.Sort(new PendingResourceComparer(sort,order));
				
			this.Clear();

			foreach (PendingResource resource in collection)
			{
				this.Add(resource);
			}

		}

		public void SetStorage(Storage storage)
		{
			_storage = storage;

			foreach(PendingResource res in this)
			{				
				res.SetStorage(storage);
			}
		}
	}

	[Serializable]
	public enum PendingResourceSortBy
	{
		None=0,
		Date=1
	}

	[Serializable]
	public enum PendingResourceSortOrder
	{
		None=0,
		Ascending=1,
		Descending=2
	}
}
