using System;

namespace SolnoRa.LiveUpdate.Common.Diagnostics
{
	/// <summary>
	/// Error raised by diagnostic testing services.
	/// </summary>
	public class TestingServiceException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Exception"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public TestingServiceException(string message):base(message)
		{
		}
	}
}
