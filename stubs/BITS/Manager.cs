// Stand-in for the Windows Background Intelligent Transfer Service (BITS): the job manager,
// the job list, the job states and the error event. Jobs live as long as the process.
using System;
using System.Collections.Generic;

using SolnoRa.Common;

namespace SolnoRa.Runtime.Services.BITS
{
	/// <summary>Job states in the order of BITS (JobInformationStates mirrors them).</summary>
	public enum JobState : int
	{
		Queued = 0,
		Connecting = 1,
		Transferring = 2,
		Suspended = 3,
		Error = 4,
		TransientError = 5,
		Transferred = 6,
		Acknowledged = 7,
		Cancelled = 8
	}

	public class JobErrorEventArgs : EventArgs
	{
	}

	public delegate void JobErrorEventHandler(object sender, JobErrorEventArgs args);

	public class JobCollection : List<Job>
	{
	}

	public class Manager
	{
		static List<Job> _jobs = new List<Job>();

		ProxySettings _proxy = null;

		public Manager()
		{
		}

		/// <summary>Proxy used by the transfers of this manager's jobs (null: system default).</summary>
		public ProxySettings Proxy
		{
			get { return _proxy; }
			set { _proxy = value; }
		}

		public JobCollection GetListofJobs()
		{
			JobCollection toRet = new JobCollection();
			lock (_jobs)
				toRet.AddRange(_jobs);
			return toRet;
		}

		public Job CreateJob(string displayName)
		{
			Job job = new Job(this, displayName);
			lock (_jobs)
				_jobs.Add(job);
			return job;
		}

		public Job CreateJob(string displayName, string description, int priority, int type)
		{
			return CreateJob(displayName);
		}

		/// <summary>A completed or cancelled job leaves the list, as in BITS.</summary>
		internal static void Remove(Job job)
		{
			lock (_jobs)
				_jobs.Remove(job);
		}
	}
}
