namespace SolnoRa.Common.IPC
{
	using System;

	/// <summary>
	/// Requests that a Client sends to the Server of the same name.
	/// </summary>
	public enum MessageCode
	{
		StopService,
		Close,
		ProcessStart
	}

	public class Message
	{
		private MessageCode _code;

		public Message(MessageCode code)
		{
			_code = code;
		}

		public MessageCode Code
		{
			get { return _code; }
		}
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		private Message _message;

		public MessageReceivedEventArgs(Message message)
		{
			_message = message;
		}

		public Message Message
		{
			get { return _message; }
		}
	}
}
