using System;
using SolnoRa.Common;
using SolnoRa.LiveUpdate.Common.Diagnostics;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Client of the vendor's update service, loaded through provider.config: asks which
	/// packages exist for the installed products and where to download them, and brings the
	/// product providers and diagnostics of its products. ConnectionString is the service URL.
	/// </summary>
	public abstract class LiveUpdateClientProvider : IDisposable
	{
		private string _connectionString = string.Empty;
		private ProxySettings _proxy = null;

		protected LiveUpdateClientProvider(string connectionString)
		{
			_connectionString = connectionString;
		}

		public virtual string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value; }
		}

		public ProxySettings Proxy
		{
			get { return _proxy; }
			set { _proxy = value; }
		}

		public abstract ProductProviderCollection Providers { get; }

		public abstract TestingServiceCollection GetDiagnosticsProviders(Settings settings);
		public abstract bool CheckUserAccount(Credential credential);
		public abstract PendingResourceCollection RequestAvailableResources(Credential credential, UserInformation userinfo);
		public abstract PendingResourceLocation RequestResourceLocation(Credential credential, string id, string url);
		public abstract void UpdateResourceInformation(Credential credential, string id);

		/// <summary>
		/// Throws when the service cannot be reached.
		/// </summary>
		public abstract void IsAlive();

		public virtual void Start()
		{
		}

		/// <summary>
		/// Applies a changed Proxy.
		/// </summary>
		public virtual void Reset()
		{
		}

		public virtual void Stop()
		{
		}

		public virtual void Dispose()
		{
		}
	}
}
