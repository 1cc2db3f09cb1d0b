// Stand-in for the DevComponents.DotNetBar tab control: a WinForms TabControl whose pages are
// TabControlPanels, each shown by the TabItem attached to it.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
	public class TabControl : System.Windows.Forms.TabControl
	{
		private Collection<TabItem> _tabs = new Collection<TabItem>();

		/// <summary>The tabs, in the order their panels are shown.</summary>
		public Collection<TabItem> Tabs { get { return _tabs; } }

		public new TabItem SelectedTab
		{
			set
			{
				if (value != null && value.AttachedControl is TabPage)
					base.SelectedTab = (TabPage) value.AttachedControl;
			}
		}
	}

	/// <summary>The page of a tab: holds the controls shown while its tab is selected.</summary>
	public class TabControlPanel : TabPage
	{
		public TabItem TabItem { get; set; }
	}

	/// <summary>A tab: its Text is the caption of the attached panel.</summary>
	public class TabItem : Component
	{
		private string _text = String.Empty;
		private Control _attachedControl;

		public TabItem(IContainer container) { container.Add(this); }

		public string Name { get; set; }

		public Control AttachedControl
		{
			get { return _attachedControl; }
			set
			{
				_attachedControl = value;
				if (value != null) value.Text = _text;
			}
		}

		public string Text
		{
			set
			{
				_text = value ?? String.Empty;
				if (_attachedControl != null) _attachedControl.Text = _text;
			}
		}
	}
}
