/*
 * Keeps the list of background (BITS) download jobs this program created and turns their
 * notifications into the Refresh, DownloadProgress, DownloadComplete, DownloadAbort and Error
 * events. Jobs are recognised by a display name of the form prefix:resourceId. The constructor
 * re-adopts any such jobs already known to the system and makes sure the scheduled system task
 * that drives downloads exists. Start registers a DownloadTask on that task, and Append queues one
 * new single-file job per resource. Jobs leave the collection when they complete, are cancelled,
 * or fail with a non-transient error.
 */
using System;

using SolnoRa.Common.Utils;

using SolnoRa.Runtime.Services.Schedulation;
using SolnoRa.Runtime.Services.BITS;

using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Runtime
{
	internal class DownloadManager : IDisposable
	{
		/// <summary>
		/// Prefix of every job display name owned by this manager; the constructor's filter and
		/// GetJobIdentifier both depend on it.
		/// </summary>
		const string JOB_IDENTIFIER = "SEA_DOWNLOAD_JOB";

		Manager _manager = null;
		LiveUpdateManager _update = null;
		JobInformationCollection _jobs = null;
		SolnoRa.Runtime.Services.Schedulation.Task _task = null;

		#region Method
		public DownloadManager(LiveUpdateManager update)
		{
			_jobs = new JobInformationCollection();
			_update = update;

			Misc.WriteDebug("DownloadManager", "before new Manager");
			_manager = new Manager();
			Misc.WriteDebug("DownloadManager", "after new Manager");
			// The proxy is copied once here; ResetProxySettings must be called after the settings
			// change.
			_manager.Proxy = update.Settings.Proxy;
			JobCollection jobs = null;

			try
			{
				// Any failure to enumerate jobs is reported as the background transfer service not
				// being correctly installed.
				jobs = _manager.GetListofJobs();
			}
			catch
			{
				throw new Exception("BITS 1.5 non è installato correttamente.");
			}

			foreach (Job job in jobs)
			{
				// Jobs from earlier sessions get the same handlers as new ones, so their
				// completion and errors still update the collection and raise events.
				if (job.DisplayName.StartsWith( JOB_IDENTIFIER ))
				{
					_jobs.Add( new JobInformation(job, this.GetJobIdentifier(job)) );

					job.Transferred +=new EventHandler(job_Transferred);
					job.Error += new JobErrorEventHandler(job_Error);
					job.Change +=new EventHandler(job_Change);
				}
			}

			// Creates the scheduler entry only when it is missing, in time start mode and not
			// started immediately, and persists it with Write; errors here are ignored and the
			// constructor still succeeds.
			if (_update.Scheduler.SystemTasks[DownloadTask.TASK_ID] == null)
			{
				try
				{
					SolnoRa.Runtime.Services.Schedulation.Task task = _update.Scheduler.SystemTasks.Add(new SolnoRa.Runtime.Services.Schedulation.Task());
					task.Id = DownloadTask.TASK_ID;
					task.Description = "Download aggiornamenti";
					task.Note = "Operazione di sistema";
					task.Mode = TaskStartModes.Time;
					task.Date = new DateTime(2006,6,13,14,0,0,0);

					task.StartImmediatly = false;

					_update.Scheduler.Write();
				}
				catch
				{
				}
			}
		}

		public void ResetProxySettings()
		{
			if (_manager != null)
				_manager.Proxy = _update.Settings.Proxy;
		}
		#endregion
		#region Properties
		public JobInformationCollection Jobs
		{
			get
			{
				return _jobs;
			}
		}
		#endregion

		#region Event Handling
		public event DownloadProgressEventHandler DownloadProgress;
		public event DownloadErrorEventHandler Error;
		public event DownloadEventHandler Refresh;
		public event DownloadEventHandler DownloadComplete;
		public event DownloadEventHandler DownloadAbort;
		#endregion
		#region Methods - Private
		private string GetJobIdentifier(Job job)
		{
			string toRet = string.Empty;

			// The text after the first colon is the resource id: SEA_DOWNLOAD_JOB:42 gives 42,
			// SEA_DOWNLOAD_JOB:a:b gives a, and a name whose first segment differs gives an empty
			// id.
			string[] parse = job.DisplayName.Split( new char[] {':'} );

			if (parse.Length > 0)
			{
				if ( parse[0] == JOB_IDENTIFIER )
					toRet = parse[1];
			}

			return toRet;
		}
		#endregion

		public void Start()
		{
			// Relies on the constructor having created the system task; registering attaches a
			// DownloadTask whose StartTask resumes suspended resources.
			_task = _update.Scheduler.SystemTasks[DownloadTask.TASK_ID];
			_task.Register(new DownloadTask(_update, _task));
		}

		public void Stop()
		{
			if (_task != null)
				_task.UnRegister();

			// Each job is suspended separately, so one failure does not stop the others.
			foreach(JobInformation job in this.Jobs)
			{
				try
				{
					job.Suspend();
				}
				catch
				{}
			}
		}

		#region Public Interface

		public JobInformation Append(PendingResourceLocation resource, string path)
		{
			Uri uri = new Uri(resource.Url);

			// The display name embeds the resource id so the job can be matched to its resource
			// after a restart.
			Job job = _manager.CreateJob(JOB_IDENTIFIER + ":" + resource.Id);
			job.Transferred +=new EventHandler(job_Transferred);
			job.Error += new JobErrorEventHandler(job_Error);
			job.Change +=new EventHandler(job_Change);

			job.SetCredential(resource.Username, resource.Password);

			job.AddFile(uri.AbsoluteUri, path);

			Misc.WriteDebug("DownloadManager", "Append");

			Misc.WriteDebug("JobInformation", string.Format("user=<{0}>", resource.Username));
			Misc.WriteDebug("JobInformation", string.Format("uri=<{0}>", uri.AbsoluteUri));
			Misc.WriteDebug("JobInformation", string.Format("path=<{0}>", path));

			// The job is not resumed here; DownloadableResource.Resume calls Resume on the
			// returned wrapper.
			return _jobs.Add( new JobInformation(job, this.GetJobIdentifier(job)) );
		}
		#endregion

		#region Events
		protected void OnRefresh(DownloadEventArgs e)
		{
			if (Refresh != null)
				Refresh(this, e);
		}

		protected void OnDownloadComplete(DownloadEventArgs e)
		{
			if (DownloadComplete != null)
				DownloadComplete(this, e);
		}

		protected void OnDownloadAbort(DownloadEventArgs e)
		{
			if (DownloadAbort != null)
				DownloadAbort(this, e);
		}

		protected void OnDownloadProgress(DownloadProgressEventArgs e)
		{
			if (DownloadProgress != null)
				DownloadProgress(this, e);
		}

		protected void OnError(DownloadErrorEventArgs e)
		{
			if (Error != null)
				Error(this, e);
		}
		#endregion

		#region IDisposable
		public void Dispose()
		{
		}
		#endregion

		#region Background Transfer Service
		private void job_Transferred(object sender, EventArgs e)
		{
			Job job = sender as SolnoRa.Runtime.Services.BITS.Job;
			
			if (job != null)
			{
				// A new wrapper is built for each notification; the id read from the display name
				// ties it to the entry in the collection.
				JobInformation jobInfo = new JobInformation(job, this.GetJobIdentifier(job));

				try
				{
					// Completing the job makes the downloaded file available at its local path
					// before listeners are told.
					job.Complete();

					lock (this) OnDownloadComplete( new DownloadEventArgs(jobInfo) ); // un completamento alla volta: Status e Storage non sono sincronizzati
					// Removal follows the event, so handlers can still find the job by id while
					// they run.
					_jobs.Remove(jobInfo.Id);
				}
				catch(Exception exc)
				{
					// If completing or a handler throws, listeners receive the message and the job
					// is cancelled.
					OnError(new DownloadErrorEventArgs(jobInfo, exc.Message));

					job.Cancel();
				}
			}
		}
		
		private void job_Error(object sender, JobErrorEventArgs args)
		{
			Job job = sender as Job;
			
			if (job != null)
			{
				JobInformation jobInfo = new JobInformation(job, this.GetJobIdentifier(job));

				Misc.WriteDebug("job_Error", string.Format("Errore nel download '{0}' : {1}", jobInfo.Url, jobInfo.ErrorDescription, jobInfo.State.ToString()));

				OnError(new DownloadErrorEventArgs(jobInfo, jobInfo.ErrorDescription));

				// A transient error leaves the job queued and in the collection; any other error
				// cancels it and drops it from the collection.
				if (jobInfo.State != JobInformationStates.TransientError)
				{
					try
					{
						job.Cancel();
						_jobs.Remove(jobInfo.Id);
					}
					catch
					{}
				}
			}
		}
		
		private void job_Change(object sender, EventArgs e)
		{
			Job job = sender as Job;

			if (job != null)
			{
				JobInformation jobInfo = new JobInformation(job, this.GetJobIdentifier(job));

				switch (job.State)
				{
					// Completion is handled by job_Transferred, so nothing is done here.
					case JobState.Transferred:
						break;
					case JobState.Error:
							Misc.WriteDebug("job_Change", "Errore nel download '" + jobInfo.Url + "' : " + jobInfo.ErrorDescription);
						break;
					case JobState.TransientError:
							Misc.WriteDebug("job_Change", "TransientError nel download '" + jobInfo.Url + jobInfo.Url + "' : " + job.State.ToString() + " " + jobInfo.ErrorDescription);
						break;
					case JobState.Queued:
					case JobState.Connecting:
					case JobState.Suspended:
							Misc.WriteDebug("job_Change", "JobState.Queued");
						OnRefresh( new DownloadEventArgs(jobInfo) );
						break;
					case JobState.Transferring:
						// Progress is taken from the first file, the only one Append adds.
						OnDownloadProgress( new DownloadProgressEventArgs(jobInfo, job.Files()[0].Progress.BytesTransferred, job.Files()[0].Progress.BytesTotal) );
						break;
					case JobState.Cancelled:
							Misc.WriteDebug("job_Change", "job cancelled '" + jobInfo.Url + "' : " + jobInfo.ErrorDescription);

						OnDownloadAbort( new DownloadEventArgs(jobInfo) );
						_jobs.Remove(jobInfo.Id);
						break;
					default:
						try
						{
								Misc.WriteDebug("job_Change", "Default '" + jobInfo.Url + "' : " + job.State.ToString() + " " + jobInfo.ErrorDescription);
							// Any state not listed above cancels the job; an error is raised and
							// the job dropped only if cancelling throws.
							job.Cancel();
						}
						catch(Exception exc)
						{
							Misc.WriteDebugException("job_Change", exc);

							OnError(new DownloadErrorEventArgs(jobInfo, exc.Message));
							_jobs.Remove(jobInfo.Id);
						}
						break;
				}
			}
		}
		#endregion
	}
}
