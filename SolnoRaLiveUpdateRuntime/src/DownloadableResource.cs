/*
 * Represents a resource whose download is carried out by a background job kept in
 * DownloadManager.Jobs and matched by Id. Its state, size, received bytes and error text are read
 * from that job when one exists and stored back into the base values, so the last known figures
 * remain after the job leaves the collection. Without a manager (parameterless constructor), every
 * member falls back to the base values, and Abort, Suspend and Resume do nothing.
 */
using System;
using System.IO;
using SolnoRa.Common.Utils;
using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Runtime
{
	[Serializable]
	public class DownloadableResource : PendingResource
	{
		private LiveUpdateManager _update = null;

		#region Method
		public DownloadableResource() : base()
		{}

		internal DownloadableResource(LiveUpdateManager update, PendingResource resource) : this()
		{ 
			_update = update;
			// Copies the pending resource's values onto this instance.
			resource.CopyTo(this);
		}

		#endregion

		#region Properties
		public override string ErrorDescription
		{
			get
			{
				if (_update != null)
				{
					JobInformation job = _update.DownloadManager.Jobs[this.Id];
					if (job != null)
						base.ErrorDescription = job.ErrorDescription;
				}

				return base.ErrorDescription;
			}
			set
			{
				base.ErrorDescription = value;
			}
		}

		public override PendingResourceStates State
		{
			get
			{
				if (_update != null)
				{
					JobInformation job = _update.DownloadManager.Jobs[this.Id];

					if (job != null)
						base.State = (PendingResourceStates)job.State;
				}

				return base.State;
			}
			set
			{
				base.State = value;
			}
		}

		public override bool InQuee
		{
			get
			{
				if (_update != null)
				{
					JobInformation job = _update.DownloadManager.Jobs[this.Id];
					// Any job with this Id counts as queued, whatever its state.
					if (job != null)
						return true;
				}

				return base.InQuee;
			}
		}

		#endregion

		#region Public intrface

		/// <summary>
		/// Cancels the download job of the resource
		/// </summary>
		public override void Abort()
		{
			if (_update != null)
			{
				JobInformation job = _update.DownloadManager.Jobs[this.Id];
				if (job != null)
					job.Cancel();
			}
		}

		/// <summary>
		/// Sets the resource to suspend
		/// </summary>
		public override void Suspend()
		{
			if (_update != null)
			{
				JobInformation job = _update.DownloadManager.Jobs[this.Id];
				if (job != null)
					job.Suspend();
			}
		}

		/// <summary>
		/// Sets the resource to resume
		/// </summary>
		public override void Resume()
		{
			if (_update != null)
			{
				Misc.WriteDebug("DownloadableResource::resume", "GetResourceLocation " + this.Id);
				// Location lookup comes first: with no location, a missing job cannot be created
				// and an existing job keeps its old credentials.
				PendingResourceLocation location = _update.ResourceFinder.GetResourceLocation(this.Id, this.Url);

				Misc.WriteDebug("DownloadableResource::resume", "DownloadManager.Jobs");

				JobInformation job = _update.DownloadManager.Jobs[this.Id];
				if (job == null)
				{
					Misc.WriteDebug("DownloadableResource::resume", "job==null");

					if (location != null)
					{
						Misc.WriteDebug("DownloadableResource::resume", "Create()");
						// A new job is queued to FullPath only when Create returns true.
						if(this.Create())
						{
							Misc.WriteDebug("DownloadableResource::resume", "DownloadManager.Append");
							job = _update.DownloadManager.Append(location, this.FullPath);
						}
					}
				}
				else if (location != null)
				{
					Misc.WriteDebug("DownloadableResource::resume", "job.SetCredential");
					job.SetCredential(location.Username, location.Password);
				}

				if (job != null)
				{
					Misc.WriteDebug("DownloadableResource::resume", "job.Resume");
					// Resumes both a newly appended job and an existing one; the associated
					// resource, if listed, is then resumed too, and its failures are only logged.
					job.Resume();

					try
					{
						Misc.WriteDebug("DownloadableResource::resume", "AvailableResources " + this.AssociatedResourceId);
						
						if(_update.AvailableResources[this.AssociatedResourceId] != null)
						{
							Misc.WriteDebug("DownloadableResource::resume", "AvailableResources.Resume");

							_update.AvailableResources[this.AssociatedResourceId].Resume();
						}
					}
					catch(Exception exc)
					{
						Misc.WriteDebugException("DownloadableResource::resume", exc);
					}
				}
			}
		}

		public override decimal Received
		{
			get
			{
				if (_update != null)
				{
					JobInformation job = _update.DownloadManager.Jobs[this.Id];
					if (job != null)
						base.Received = job.Received;
				}

				return base.Received;
			}
			set
			{
				base.Received = value;
			}
		}

		public override decimal Size
		{
			get
			{
				if (_update != null)
				{
					JobInformation job = _update.DownloadManager.Jobs[this.Id];
					// A zero total from the job does not overwrite a known size: a stored 1000
					// stays 1000 while the job reports 0.
					if (job != null && job.Size != 0)
						base.Size = job.Size;
				}

				return base.Size;
			}
			set
			{
				base.Size = value;
			}
		}
		#endregion
	}
}
