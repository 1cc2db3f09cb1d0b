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
		private TabsCollection _tabs;

		public TabControl()
		{
			_tabs = new TabsCollection(this);
		}

		/// <summary>The tabs, in the order their panels are shown.</summary>
		public TabsCollection Tabs { get { return _tabs; } }

		public new TabItem SelectedTab
		{
			get
			{
				TabControlPanel panel = base.SelectedTab as TabControlPanel;
				return panel == null ? null : panel.TabItem;
			}
			set
			{
				if (value != null && value.AttachedControl is TabPage)
					base.SelectedTab = (TabPage) value.AttachedControl;
			}
		}

		public int SelectedTabIndex { get { return SelectedIndex; } set { SelectedIndex = value; } }

		internal void Attach(TabItem item)
		{
			TabPage page = item.AttachedControl as TabPage;
			if (page != null && !TabPages.Contains(page))
				TabPages.Add(page);
		}
	}

	public class TabsCollection : Collection<TabItem>
	{
		private TabControl _owner;

		internal TabsCollection(TabControl owner) { _owner = owner; }

		protected override void InsertItem(int index, TabItem item)
		{
			base.InsertItem(index, item);
			item.Parent = _owner;
			_owner.Attach(item);
		}
	}

	/// <summary>The page of a tab: holds the controls shown while its tab is selected.</summary>
	public class TabControlPanel : TabPage
	{
		private TabItem _tabItem;

		public TabItem TabItem
		{
			get { return _tabItem; }
			set
			{
				_tabItem = value;
				if (value != null && value.AttachedControl != this) value.AttachedControl = this;
			}
		}
	}

	/// <summary>A tab: its Text is the caption of the attached panel.</summary>
	[DesignTimeVisible(false), ToolboxItem(false)]
	public class TabItem : Component
	{
		private string _text = String.Empty;
		private Control _attachedControl;

		public TabItem() { }
		public TabItem(IContainer container) { container.Add(this); }

		public string Name { get; set; }

		internal TabControl Parent { get; set; }

		public Control AttachedControl
		{
			get { return _attachedControl; }
			set
			{
				_attachedControl = value;
				if (value == null) return;
				value.Text = _text;
				TabControlPanel panel = value as TabControlPanel;
				if (panel != null && panel.TabItem != this) panel.TabItem = this;
				if (Parent != null) Parent.Attach(this);
			}
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value ?? String.Empty;
				if (_attachedControl != null) _attachedControl.Text = _text;
			}
		}
	}
}
