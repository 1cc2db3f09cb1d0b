using System;
using System.IO;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// The downloaded resources, listed in storage.config inside the storage folder; their files
	/// lie under that folder (see PendingResource.FullPath).
	/// </summary>
	[Serializable]
	public class Storage
	{
		#region Fields

		private PendingResourceCollection _resources;
		private string _fullPath = string.Empty;

		#endregion

		public Storage()
		{
			_resources = new PendingResourceCollection(this);
		}

		#region Properties

		public PendingResourceCollection Resources
		{
			get { return _resources; }
		}

		/// <summary>
		/// The storage folder.
		/// </summary>
		public string Path
		{
			get { return System.IO.Path.GetDirectoryName(_fullPath); }
		}

		public string NetworkPath
		{
			get { return Misc.GetNetworkPath(this.Path); }
		}

		/// <summary>
		/// File name of the storage list.
		/// </summary>
		public string Name
		{
			get { return System.IO.Path.GetFileName(_fullPath); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// An absent or unreadable file gives an empty storage, which Write() saves there.
		/// </summary>
		public static Storage Read(string path)
		{
			Storage storage = Misc.ReadXml(typeof(Storage), path) as Storage;
			if (storage == null)
				storage = new Storage();
			storage._fullPath = path;
			return storage;
		}

		public bool Write()
		{
			try
			{
				// Written as plain copies: the runtime stores its own PendingResource subclass here.
				Storage copy = new Storage();
				foreach (PendingResource resource in _resources) copy._resources.Add(resource.Clone());
				return Misc.WriteXml(copy, _fullPath);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Drops the entries whose file is gone and saves the list when one was dropped.
		/// </summary>
		public void Refresh()
		{
			bool changed = false;
			for (int i = _resources.Count - 1; i >= 0; i--)
			{
				if (!_resources[i].Exist())
				{
					_resources.RemoveAt(i);
					changed = true;
				}
			}
			if (changed)
				Write();
		}

		/// <summary>
		/// Deletes each stored package that a newer stored package of the same product contains,
		/// with its associated document.
		/// </summary>
		public void Clean()
		{
			PendingResource[] resources = new PendingResource[_resources.Count];
			((System.Collections.ICollection)_resources).CopyTo(resources, 0);
			foreach (PendingResource old in resources)
			{
				foreach (PendingResource newer in resources)
				{
					if (old.Type != PendingResourceTypes.Document && newer.Type != PendingResourceTypes.Document
						&& newer.Contents.Name == old.Contents.Name && newer.ReleaseDate > old.ReleaseDate
						&& _resources[old.Id] != null && newer.Contains(old))
					{
						try
						{
							old.Delete();
						}
						catch
						{
						}
						break;
					}
				}
			}
			Write();
		}

		#endregion
	}
}
