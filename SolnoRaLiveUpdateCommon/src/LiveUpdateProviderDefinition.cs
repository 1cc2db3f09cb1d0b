using System;
using System.IO;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Common
{
	/// <summary>
	/// provider.config: the assembly file (beside the program) and the type of the
	/// LiveUpdateClientProvider to use.
	/// </summary>
	[Serializable]
	public class LiveUpdateProviderDefinition
	{
		private string _assembly = string.Empty;
		private string _type = string.Empty;

		public string Assembly
		{
			get { return _assembly; }
			set { _assembly = value; }
		}

		public string Type
		{
			get { return _type; }
			set { _type = value; }
		}

		/// <summary>
		/// An absent or unreadable file gives an empty definition.
		/// </summary>
		public static LiveUpdateProviderDefinition Read(string path)
		{
			return Misc.ReadXml(typeof(LiveUpdateProviderDefinition), path) as LiveUpdateProviderDefinition ?? new LiveUpdateProviderDefinition();
		}

		/// <summary>
		/// Loads the provider assembly from appPath and builds the provider with the service url.
		/// </summary>
		public LiveUpdateClientProvider CreateProvider(string appPath, string url)
		{
			System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(Path.Combine(appPath, _assembly));
			return (LiveUpdateClientProvider)Activator.CreateInstance(assembly.GetType(_type, true), new object[] { url });
		}
	}
}
