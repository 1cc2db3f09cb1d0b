using System;
using System.Collections;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// Named group of options (a product provider's options, kept in the settings under the
	/// provider's name): values by key, empty when a key is absent.
	/// </summary>
	[Serializable]
	public class Section
	{
		private string _name = string.Empty;
		private SectionItemCollection _items = new SectionItemCollection();

		public Section()
		{
		}

		public Section(string name)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public SectionItemCollection Items
		{
			get { return _items; }
		}

		public string this[string key]
		{
			get
			{
				foreach (SectionItem item in _items)
				{
					if (item.Key == key)
						return item.Value;
				}
				return string.Empty;
			}
			set
			{
				foreach (SectionItem item in _items)
				{
					if (item.Key == key)
					{
						item.Value = value;
						return;
					}
				}
				SectionItem newItem = new SectionItem();
				newItem.Key = key;
				newItem.Value = value;
				_items.Add(newItem);
			}
		}
	}

	[Serializable]
	public class SectionItem
	{
		private string _key = string.Empty;
		private string _value = string.Empty;

		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}
	}

	[Serializable]
	public class SectionItemCollection : CollectionBase
	{
		public SectionItem Add(SectionItem item)
		{
			InnerList.Add(item);
			return item;
		}

		public SectionItem this[int index]
		{
			get { return InnerList[index] as SectionItem; }
		}
	}

	/// <summary>
	/// Sections by name. Reading a name not yet present adds an empty section of that name, so
	/// every provider gets options to fill; setting one replaces the section of that name.
	/// </summary>
	[Serializable]
	public class SectionCollection : CollectionBase
	{
		public Section Add(Section section)
		{
			InnerList.Add(section);
			return section;
		}

		public Section this[int index]
		{
			get { return InnerList[index] as Section; }
		}

		public Section this[string name]
		{
			get
			{
				foreach (Section section in InnerList)
				{
					if (section.Name == name)
						return section;
				}
				return Add(new Section(name));
			}
			set
			{
				for (int i = 0; i < InnerList.Count; i++)
				{
					if (this[i].Name == name)
					{
						InnerList[i] = value;
						return;
					}
				}
				Add(value);
			}
		}
	}
}
