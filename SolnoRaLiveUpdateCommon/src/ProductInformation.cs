/*
 * Describes a product as named product lines of modules. GetModules flattens them into one module
 * list, and Write saves the product as XML.
 */
using System.Xml.Serialization;

namespace SolnoRa.LiveUpdate.Common
{
	public class ProductInformation
	{
		private ProductLineCollection _productLines;
		private string _name=string.Empty;
		private string _id=string.Empty;
		private string _description=string.Empty;

		public ProductInformation()
		{
			_productLines = new ProductLineCollection();
		}
		/// <summary>
		/// Product lines start empty, just as with the parameterless constructor.
		/// </summary>
		public ProductInformation(string name, string description):this()
		{
			_name=name;
			_description=description;
		}

		public string Id
		{
			get{return _id;}
			set{_id=value;}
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
		
		/// <summary>
		/// Builds a new list on each call, taking the modules line by line in order.
		/// </summary>
		public ModuleCollection GetModules()
		{
			ModuleCollection collection = new ModuleCollection();
			
			foreach (ProductLine productLine in ProductLines)
			{
				foreach(Module module in productLine.Modules)
				{
					collection.Add(module);
				}
			}
			
			return collection;
		}
		public ProductLineCollection ProductLines
		{
			get{return _productLines;}
		}

		
		/// <summary>
		/// Overwrites any file at path; returns false instead of throwing when serialization or
		/// file access fails.
		/// </summary>
		public bool Write( string path)
		{
			bool res=false;

			try
			{
				System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(typeof( ProductInformation));
			
				using (System.IO.StreamWriter file = new System.IO.StreamWriter( path))
				{												
					ser.Serialize(file, this);
				}					

				res=true;
			
			}
			catch{}

			return res;
		}
	}
}
