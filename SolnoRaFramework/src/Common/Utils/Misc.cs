using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace SolnoRa.Common.Utils
{
	/// <summary>
	/// Small helpers shared by every part: debug trace, the stored-password encoding, the
	/// network form of a path and the XML files the settings are kept in.
	/// </summary>
	public class Misc
	{
		public static void WriteDebug(string source, string message)
		{
			Trace.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + source + ": " + message);
		}

		public static void WriteDebugException(string source, Exception ex)
		{
			WriteDebug(source, ex.GetType().Name + " " + ex.Message);
		}

		/// <summary>
		/// Each character is xor-ed with the key's and the result kept as Base64; Decode undoes it.
		/// </summary>
		public static string Encode(string text, string key)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(Xor(text == null ? string.Empty : text, key)));
		}

		public static string Decode(string text, string key)
		{
			return Xor(Encoding.UTF8.GetString(Convert.FromBase64String(text == null ? string.Empty : text)), key);
		}

		private static string Xor(string text, string key)
		{
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
				result.Append((char)(text[i] ^ key[i % key.Length]));
			return result.ToString();
		}

		/// <summary>
		/// The path the storage is reached by from the panels. Here folders are not shared on the
		/// network, so a local path stays as it is.
		/// </summary>
		public static string GetNetworkPath(string path)
		{
			return path;
		}

		/// <summary>
		/// The object of the given type kept in an XML file; null when the file is absent or unreadable.
		/// </summary>
		public static object ReadXml(Type type, string path)
		{
			try
			{
				using (StreamReader reader = new StreamReader(path, Encoding.UTF8))
				{
					return new XmlSerializer(type).Deserialize(reader);
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Writes the object as XML over the file; false on any failure.
		/// </summary>
		public static bool WriteXml(object item, string path)
		{
			try
			{
				using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
				{
					new XmlSerializer(item.GetType()).Serialize(writer, item);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
