/*
 * Publicly read-only list of job wrappers; only this assembly adds or clears entries, while Remove
 * by id is public.
 */
using System.Collections;

namespace SolnoRa.LiveUpdate.Runtime
{
	public class JobInformationCollection : ReadOnlyCollectionBase
	{
		#region Ctor
		internal JobInformationCollection() : base()
		{}
		#endregion

		#region Operation
		internal JobInformation Add(JobInformation item)
		{
			this.InnerList.Add(item);

			return item;
		}

		internal void RemoveAt(int index)
		{
			this.InnerList.RemoveAt(index);
		}

		internal void Clear()
		{
			this.InnerList.Clear();
		}
		#endregion
		#region Operator
		public JobInformation this[int index]
		{
			get
			{
				return this.InnerList[index] as JobInformation;
			}
		}

		public void Remove(string id)
		{
			// Scans from the end and removes only the last entry with that id, whereas the id
			// indexer returns the first; a missing id is ignored.
			for (int i = this.Count-1; i >= 0; i--)
			{
				if (this[i].Id == id)
				{
					this.InnerList.RemoveAt(i);
					return;
				}
			}
		}

		public JobInformation this[string id]
		{
			get
			{
				// Returns null when no entry has the id.
				JobInformation toRet = null;

				foreach(JobInformation job in this)
				{
					if ( job.Id == id)
					{
						toRet = job;
						break;
					}
				}

				return toRet;
			}
		}
		#endregion
	}
}
