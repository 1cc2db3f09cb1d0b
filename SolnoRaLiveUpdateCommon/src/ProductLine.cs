/*
 * A named product line with a description and its own ModuleCollection. Both constructors create
 * the collection, so Modules is never null. Modules has no setter, so callers fill the collection
 * in place.
 */
using System;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Common
{
    public class ProductLine
    {
        private string _name = String.Empty;
        private string _description = String.Empty;
        private ModuleCollection _modules;

        public ProductLine()
        {
            _modules = new ModuleCollection();
        }

        public ProductLine(string name, string description)
            : this()
        {
            _name = name;
            _description = description;
        }

        public ModuleCollection Modules
        {
            get { return _modules; }
        }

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
    }
}
