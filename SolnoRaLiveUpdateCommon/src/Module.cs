using System;
using System.Collections;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// A module of a product line with its version; MinimumVersion is the lowest installed
	/// version a package applies to, MaximumVersion the highest reachable in one request.
	/// </summary>
	[Serializable]
	public class Module
	{
		private string _name = string.Empty;
		private string _description = string.Empty;
		private string _version = string.Empty;
		private string _minimumVersion = string.Empty;
		private string _maximumVersion = string.Empty;

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public string Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public string MinimumVersion
		{
			get { return _minimumVersion; }
			set { _minimumVersion = value; }
		}

		public string MaximumVersion
		{
			get { return _maximumVersion; }
			set { _maximumVersion = value; }
		}
	}

	[Serializable]
	public class ModuleCollection : CollectionBase
	{
		public Module Add(Module module)
		{
			InnerList.Add(module);
			return module;
		}

		public Module this[int index]
		{
			get { return InnerList[index] as Module; }
		}

		/// <summary>
		/// The module with the given name, or null.
		/// </summary>
		public Module this[string name]
		{
			get
			{
				foreach (Module module in InnerList)
				{
					if (module.Name == name)
						return module;
				}
				return null;
			}
		}
	}
}
