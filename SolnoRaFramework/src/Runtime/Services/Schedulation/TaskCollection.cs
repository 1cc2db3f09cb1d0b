/*
 * Holds tasks in the order they were added, reachable by position or by Id, as Scheduler.Check
 * walks them by index each second.
 */
using System;
using System.Collections;

namespace SolnoRa.Runtime.Services.Schedulation
{
	[Serializable]
	public class TaskCollection : CollectionBase
	{
		public Task Add(Task task)
		{
			InnerList.Add(task);
			return task;
		}

		public Task this[int index]
		{
			get { return InnerList[index] as Task; }
		}

		/// <summary>
		/// The task with the given id, or null.
		/// </summary>
		public Task this[string id]
		{
			get
			{
				// A linear search: with duplicate ids, the first task added is the one returned.
				foreach (Task task in InnerList)
				{
					if (task.Id == id)
						return task;
				}
				return null;
			}
		}
	}
}
