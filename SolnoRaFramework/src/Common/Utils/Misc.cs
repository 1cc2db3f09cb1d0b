using System;
using System.Diagnostics;
using System.Text;

namespace SolnoRa.Common.Utils
{
	/// <summary>
	/// Small helpers shared by every part: debug trace, the stored-password encoding and the
	/// network form of a path.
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
	}
}
