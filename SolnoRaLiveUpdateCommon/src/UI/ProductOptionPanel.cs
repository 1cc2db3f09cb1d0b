using System;
using System.Windows.Forms;

namespace SolnoRa.LiveUpdate.Common.UI
{
	/// <summary>
	/// Tab of the control panel with a product's options (its provider's Section). Subclasses
	/// show ProviderSection in Redraw, follow Active/IsConnected/IsLocalhost in EnableDisable and
	/// raise Accepted when the section was changed.
	/// </summary>
	public class ProductOptionPanel : UserControl
	{
		private ProductProviderBase _product = null;
		private Section _providerSection = null;
		private bool _active = false;
		private bool _isConnected = false;
		private bool _isLocalhost = true;

		public event PanelErrorEventHandler Error;
		public event PanelMessageEventHandler Message;
		public event EventHandler Accepted;

		public ProductOptionPanel()
		{
		}

		public ProductOptionPanel(ProductProviderBase product)
		{
			_product = product;
		}

		public ProductProviderBase Product
		{
			get { return _product; }
		}

		public Section ProviderSection
		{
			get { return _providerSection; }
			set { _providerSection = value; }
		}

		/// <summary>
		/// The panel is unlocked for changes.
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set { _active = value; }
		}

		public bool IsConnected
		{
			get { return _isConnected; }
			set { _isConnected = value; }
		}

		/// <summary>
		/// The server runs on this machine.
		/// </summary>
		public bool IsLocalhost
		{
			get { return _isLocalhost; }
			set { _isLocalhost = value; }
		}

		public virtual void Redraw()
		{
		}

		public virtual void EnableDisable()
		{
		}

		protected void OnAccepted()
		{
			if (Accepted != null)
				Accepted(this, EventArgs.Empty);
		}
	}
}
