/*
 * Holds a client's version string, which is empty until set and not checked on assignment.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	using System;

	public class ClientInfo 
	{
		private string _version = string.Empty;

		public ClientInfo()
		{
		}

		public string Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}
	}
}
