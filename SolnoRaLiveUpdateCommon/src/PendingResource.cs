/*
 * Describes one downloadable resource: its identity, type, release data, transfer state and the
 * product contents it carries. It also holds a storage location set by the owning collection. File
 * paths are built from the storage root, product name, the first two characters of Id, Id and
 * Name, so Id needs at least two characters once a storage is attached. Clone and CopyTo rebuild
 * product lines and modules as new objects. Transfer operations are virtual and throw unless
 * overridden.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Summary description for PendingResource.
	/// </summary>
	[Serializable]
	public class PendingResource
	{
		private bool _useNetwork = false;
		private PendingResourceTypes _type = PendingResourceTypes.None;

		private string _id = string.Empty;

		private string _url = string.Empty;

		private string _name = string.Empty;
		private string _description=string.Empty;
		private DateTime _releaseDate = DateTime.Now;
		private string _version = string.Empty;

		private bool _canInstall = true;

		/// <summary>
		/// Null until SetStorage is called; while it is null, FullPath and NetworkFullPath return
		/// an empty string.
		/// </summary>
		protected Storage _storage;

		private PendingResourceStates _state = PendingResourceStates.Suspended;
		private string _errorDescription = string.Empty;
		protected ProductInformation _product;
		private decimal _received;
		private decimal _size;

		private string _associatedResourceId = string.Empty;
		private string _associatedName = string.Empty;
		
		public PendingResource Clone()
		{
			PendingResource cloned = new PendingResource();

			this.CopyTo(cloned);

			return cloned;
		}


		/// <summary>
		/// Copies every scalar property and rebuilds the target's product lines with new
		/// ProductLine and Module objects. Contents.Id, the storage and module MaximumVersion are
		/// not carried over. Both this resource and the target need non-null Contents.
		/// </summary>
		public void CopyTo(PendingResource resource)
		{
			resource.CanInstall = this.CanInstall;
			resource.Description = this.Description;
			resource.Id = this.Id;			
			resource.Url = this.Url;
			resource.Name = this.Name;
			resource.ReleaseDate = this.ReleaseDate;
			resource.ReleaseId = this.ReleaseId;
			resource.Received = this.Received;
			resource.Size = this.Size;
			resource.State = this.State;
			resource.Version = this.Version;
			resource.ErrorDescription = this.ErrorDescription;
			resource.Type = this.Type;
			resource.AssociatedResourceId = this.AssociatedResourceId;
			resource.AssociatedName = this.AssociatedName;
			resource.UseNetwork = this.UseNetwork;
			
			
			resource.Contents.Name = this.Contents.Name;
			resource.Contents.Description = this.Contents.Description;
			resource.Contents.ProductLines.Clear();
			ProductLine productLineNew;
			Module module;
			foreach (ProductLine productLine in this.Contents.ProductLines)
			{
				productLineNew = new ProductLine();

				productLineNew.Name = productLine.Name;
				productLineNew.Description = productLine.Description;

				foreach (Module m in productLine.Modules)
				{
					module = new Module();
					module.Description = m.Description;
					module.Name = m.Name;
					module.Version = m.Version;
                    module.MinimumVersion = m.MinimumVersion;

					productLineNew.Modules.Add(module);
				}

				resource.Contents.ProductLines.Add(productLineNew);
			}
		}

		public PendingResource()
		{
			_product = new ProductInformation();
		}

		/// <summary>
		/// The setter discards its value; only ReleaseDate changes the date.
		/// </summary>
		public string ReleaseDateString
		{
			get
			{
				return _releaseDate.ToString();
			}
			set
			{
			}
		}

		public DateTime ReleaseDate
		{
			get{return _releaseDate;}
			set{_releaseDate=value;}
		}

		private string _releaseId = string.Empty;
		public string ReleaseId
		{
			get{return _releaseId;}
			set{_releaseId = value;}
		}

		public bool CanInstall
		{
			get{return _canInstall;}
			set{_canInstall=value;}
		}


		public PendingResourceTypes Type
		{
			get{return _type;}
			set{_type=value;}
		}

		public ProductInformation Contents
		{
			get{return _product;}
			set{_product=value;}
		}

		public string Name
		{
			get{return _name;}
			set{_name=value;}
		}
		
		public string Description
		{
			get{return _description;}
			set{_description=value;}
		}

		

		public string Id
		{
			get{return _id;}
			set{_id=value;}
		}

		public string Url
		{
			get{return _url;}
			set{_url=value;}
		}
		
		public string AssociatedName
		{
			get{return _associatedName;}
			set{_associatedName=value;}
		}

		public string AssociatedResourceId
		{
			get{return _associatedResourceId;}
			set{_associatedResourceId=value;}
		}

		public bool UseNetwork
		{
			get{return _useNetwork;}
			set{_useNetwork=value;}
		}
		public string Version
		{
			get{return _version;}
			set{_version=value;}
		}

		

		public string Path
		{
			get{return System.IO.Path.GetDirectoryName(FullPath);}
		}

		/// <summary>
		/// Always uses the network root, whatever UseNetwork says.
		/// </summary>
		public string NetworkFullPath
		{
			get
			{
				string path=string.Empty;
				
				if (_storage!=null)
				{
					path = System.IO.Path.Combine(_storage.NetworkPath,Contents.Name);
					path = System.IO.Path.Combine(path,Id.Substring(0,2));
					path = System.IO.Path.Combine(path,Id);
					path = System.IO.Path.Combine(path,Name);
				}
				return path;
			}
		}
		/// <summary>
		/// Starts from the local storage path, or from the network path when UseNetwork is set.
		/// Example: root R, product P, Id abcd1234 and Name f.zip give R, P, ab, abcd1234 and f.zip
		/// joined by the directory separator.
		/// </summary>
		public string FullPath
		{			
			get
			{
				string path=string.Empty;
				
				if (_storage!=null)
				{
					if (!_useNetwork)
					{
						path = System.IO.Path.Combine(_storage.Path,Contents.Name);
					}
					else
					{
						path = System.IO.Path.Combine(_storage.NetworkPath,Contents.Name);
					}
				
					path = System.IO.Path.Combine(path,Id.Substring(0,2));
					path = System.IO.Path.Combine(path,Id);
					path = System.IO.Path.Combine(path,Name);
				}										
				return path;				
			}
		}

		public bool Exist()
		{
			return File.Exists(FullPath);
		}

		/// <summary>
		/// True when every module of the given resource exists here with a version at least as high
		/// and a minimum version no higher. A resource with no modules always counts as contained.
		/// Example: other 1.2 minimum 1.0 is contained by this 1.3 minimum 1.0, but not by this
		/// 1.1.
		/// </summary>
		public bool Contains(PendingResource resource)
		{
			bool itExists = true;
			ModuleCollection oldResourceModules = resource.Contents.GetModules();
			
			ModuleCollection currentResourceModules = this.Contents.GetModules();
			foreach (Module oldModule in oldResourceModules)
			{
				if (currentResourceModules[oldModule.Name]==null)
				{
					itExists=false;
					break;
				}
				else
				{
					if ((this.CompareVersion(oldModule.Version, currentResourceModules[oldModule.Name].Version)>0)
						||
						 (this.CompareVersion(oldModule.MinimumVersion, currentResourceModules[oldModule.Name].MinimumVersion)<0))
					{
						itExists=false;
						break;
					}
				}
			}

			return itExists;
		}

		private int CompareVersion(string v1, string v2)
		{
			Version version1 = new Version(1,0,0), version2 = new Version(1,0,0);
			
			try
			{
				version1 = new Version(v1);
			}
			catch{}
			
			try
			{
				version2 = new Version(v2);
			}
			catch{}
		
			return version1.CompareTo(version2);	
		}

		/// <summary>
		/// Makes sure the directory holding FullPath exists; returns true when it already existed
		/// or was created.
		/// </summary>
		public bool Create()
		{
			bool created = false;

			if (!Directory.Exists(this.Path))
			{
				created = (Directory.CreateDirectory(this.Path)!=null);
			}
			else
			{
				created = true;
			}

			return created;
		}

		/// <summary>
		/// Deletes the file, then the associated resource found in the storage. A failure while
		/// deleting the associated resource is ignored and other failures propagate. The storage is
		/// refreshed either way when one is set.
		/// </summary>
		public void Delete()
		{
            
			try
			{
				File.Delete(this.FullPath);
				if (_storage.Resources[this.AssociatedResourceId]!=null)
				{
					try
					{
						_storage.Resources[this.AssociatedResourceId].Delete();
					}
					catch{}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (_storage!=null)
				{
					_storage.Refresh();
				}
			}
		}

		#region ABSTRACT METHODS

		public virtual string ErrorDescription
		{
			get{return _errorDescription;}
			set{_errorDescription=value;}
		}
		public virtual PendingResourceStates State
		{
			get{return _state;}
			set{_state=value;}
		}
		public virtual bool InQuee
		{
			get{return false;}
		}
		
		public virtual void Abort()
		{
			throw new Exception("Not implemented");
		}

		public virtual void Suspend()
		{
			throw new Exception("Not implemented");
		}
		public virtual void Resume()
		{
			throw new Exception("Not implemented");
		}

		/// <summary>
		/// Received times 100 over Size, truncated toward zero: 250 of 1000 gives 25. A zero Size
		/// throws inside the try, so Progress reads 0.
		/// </summary>
		public int Progress
		{
			get
			{
				int progress=0;
				
				try
				{
					progress  = (int)(this.Received*100/this.Size);
				}
				catch{}

				return progress;
			}
		}


		public virtual decimal Received
		{
			get{return _received;}
			set{_received=value;}
		}
		
		public virtual decimal Size
		{
			get{return _size;}
			set{_size=value;}
		}

		#endregion

		/// <summary>
		/// Called by PendingResourceCollection when an item is added or the collection's storage
		/// changes.
		/// </summary>
		internal void SetStorage(Storage storage)
		{
			_storage = storage;
		}
	}
}
