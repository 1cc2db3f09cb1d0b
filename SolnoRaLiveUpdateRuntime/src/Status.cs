using System;
using SolnoRa.LiveUpdate.Common;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace SolnoRa.LiveUpdate.Runtime
{
	/// <summary>
	/// Last status of the protocol.
	/// </summary>
	[Serializable]
	public class Status
	{
		#region Fields

		/// <summary>
		/// There is no setter for Resources, so the serializer fills this existing collection when
		/// reading.
		/// </summary>
		private PendingResourceCollection _resources = null;
		/// <summary>
		/// The last path that was read or written. Write() with no argument uses it.
		/// </summary>
		private string _path = string.Empty;

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Status"/> class.
		/// </summary>
		public Status()
		{
			_resources = new PendingResourceCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the resources.
		/// </summary>
		/// <value>The resources.</value>
		public PendingResourceCollection Resources
		{
			get { return _resources; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reads the specified path.
		/// </summary>
		/// <param name="path">The path.</param>
		public static Status Read(string path)
		{
			// Starts with an empty status, so an unreadable or missing file yields an empty status
			// rather than an exception.
			Status status = new Status();
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(Status));
				XmlReaderSettings settings = new XmlReaderSettings();
				// DTDs are rejected and external entities cannot be resolved while loading the
				// file.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using(StreamReader reader = new StreamReader(path, Encoding.UTF8))
				using(XmlReader xmlReader = XmlReader.Create(reader, settings))
				{
					// If deserialization returns null, the finally block below throws a
					// NullReferenceException.
					status = serializer.Deserialize(xmlReader) as Status;
				}
			}
			catch
			{
				// omit
			}
			finally
			{
				// The path is set even when reading fails, so a later Write() goes to the same
				// file.
				status.SetPath(path);
			}
			return status;
		}

		/// <summary>
		/// Writes this instance.
		/// </summary>
		public bool Write()
		{
			return Write(_path);
		}

		/// <summary>
		/// Writes the specified path.
		/// </summary>
		/// <param name="path">The path.</param>
		public bool Write(string path)
		{
			// Saves the live collection so it can be put back after serializing a clone.
			PendingResourceCollection resources = _resources;
			bool ret = false;
			try
			{
				// Serializes a clone so the live collection is not walked while the file is
				// written. The finally block always restores the original.
				_resources = _resources.Clone();
				XmlSerializer serializer = new XmlSerializer(typeof(Status));
				using(StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
				{
					serializer.Serialize(writer, this);
				}
				// The path is only remembered after a successful write.
				_path = path;
				ret = true;
			}
			catch
			{
				// omit
			}
			finally
			{
				_resources = resources;
			}
			return ret;
		}

		internal void SetPath(string path)
		{
			_path = path;
		}

		internal void SetStorage(Storage storage)
		{
			this.Resources.SetStorage(storage);
		}
		#endregion
	}
}
