using System;
using System.Collections;
using SolnoRa.LiveUpdate.Common.UI;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Knows one installed product: what is installed (GetInformation), how a stored package of it
	/// is installed (Installer), its options (a Section under the provider's Name) and the panel
	/// that edits them.
	/// </summary>
	public abstract class ProductProviderBase
	{
		private Section _options = null;

		public abstract string Name { get; }
		public abstract string Description { get; }
		public abstract ProductInstallerBase Installer { get; }

		public abstract ProductInformation GetInformation();
		public abstract void SetStorage(string path);
		public abstract void Start(ILiveUpdateManager update);
		public abstract void Stop(ILiveUpdateManager update);

		/// <summary>
		/// Called after SetOptions, to take up the new Options.
		/// </summary>
		protected abstract void OnSettingOptions();

		/// <summary>
		/// The panel of the product's options; null when it has none.
		/// </summary>
		public virtual ProductOptionPanel ProductPanel
		{
			get { return null; }
		}

		public Section Options
		{
			get { return _options; }
		}

		public void SetOptions(Section options)
		{
			_options = options;
			OnSettingOptions();
		}

		public void SetConnectionState(bool connected)
		{
		}

		public void SetServerMessage(string message)
		{
		}
	}

	public class ProductProviderCollection : CollectionBase
	{
		/// <summary>
		/// Adds the provider unless one of the same name is there; returns the one kept.
		/// </summary>
		public ProductProviderBase Add(ProductProviderBase provider)
		{
			if (this[provider.Name] != null)
				return this[provider.Name];
			InnerList.Add(provider);
			return provider;
		}

		public ProductProviderBase this[int index]
		{
			get { return InnerList[index] as ProductProviderBase; }
		}

		/// <summary>
		/// The provider of the named product, or null.
		/// </summary>
		public ProductProviderBase this[string name]
		{
			get
			{
				foreach (ProductProviderBase provider in InnerList)
				{
					if (provider.Name == name)
						return provider;
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Installs stored packages of a product.
	/// </summary>
	public abstract class ProductInstallerBase
	{
		/// <summary>
		/// Whether an install can be launched now, as found by the last CheckInstall.
		/// </summary>
		public abstract bool CanInstall { get; }

		public abstract void CheckInstall();

		/// <summary>
		/// Installs the given stored resources; true when the install was launched.
		/// </summary>
		public abstract bool Launch(PendingResourceCollection resources);
	}
}
