namespace SolnoRa.Net
{
	using System.Collections.Generic;

	/// <summary>
	/// Connected clients; safe for the threads of several clients. The indexer gives null past the
	/// end, since clients leave while others walk the list.
	/// </summary>
	public class ListeningClientCollection
	{
		private List<ListeningClient> _list = new List<ListeningClient>();

		public void Add(ListeningClient client)
		{
			lock (_list)
				_list.Add(client);
		}

		public void Remove(string id)
		{
			lock (_list)
				_list.RemoveAll(c => c.Id == id);
		}

		public int Count
		{
			get { lock (_list) return _list.Count; }
		}

		public ListeningClient this[int index]
		{
			get { lock (_list) return index < _list.Count ? _list[index] : null; }
		}
	}
}
