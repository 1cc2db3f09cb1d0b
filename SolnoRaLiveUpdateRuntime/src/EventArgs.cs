/*
 * Event data for the download manager. Each class carries the JobInformation wrapper of the job
 * concerned; progress events add the transferred and total byte counts of its first file, and
 * error events add a message. Constructors are internal, so only this assembly raises them.
 */
namespace SolnoRa.LiveUpdate.Runtime
{
	using System;

	public class DownloadErrorEventArgs : DownloadEventArgs
	{
		string _message = string.Empty;

		internal DownloadErrorEventArgs(JobInformation job, string message) : base(job)
		{
			_message = message;
		}

		public string Message
		{
			get
			{
				return _message;
			}
		}
	}

	public class DownloadProgressEventArgs : DownloadEventArgs
	{
		long _byteReceived = 0;
		long _byteTotal = 0;
		
		internal DownloadProgressEventArgs(JobInformation job, long byteReceived, long byteTotal) : base(job)
		{
			_byteReceived = byteReceived;
			_byteTotal = byteTotal;
		}

		public long ByteReceived
		{
			get
			{
				return _byteReceived;
			}
		}

		public long ByteTotal
		{
			get
			{
				return _byteTotal;
			}
		}
	}	

	public class DownloadEventArgs : EventArgs
	{
		JobInformation _job = null;

		internal DownloadEventArgs(JobInformation job)
		{
			_job = job;
		}

		public JobInformation Job
		{
			get
			{
				return _job;
			}
		}
	}
}
