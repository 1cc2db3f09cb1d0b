/*
 * Wraps one background job together with the resource id parsed from its name, and reads URL,
 * local path, progress and state live from the job's first file on each access. Received and State
 * store the last value read, and IsChanged compares these with the job's current state and byte
 * count.
 */
using System;

using SolnoRa.Runtime.Services.BITS;
using SolnoRa.Common.Utils;

namespace SolnoRa.LiveUpdate.Runtime
{
	public class JobInformation
	{
		JobInformationStates _state;
		decimal _size = 0;
		decimal _received = 0;
		string _id = string.Empty;

		SolnoRa.Runtime.Services.BITS.Job _job = null;

		#region Methods
		internal JobInformation(SolnoRa.Runtime.Services.BITS.Job job, string id)
		{
			_id = id;
			_job = job;
		}
		#endregion

		#region Properties - Internal
		internal Job Object
		{
			get
			{
				return _job;
			}
		}
		#endregion

		#region Properties - Public
		public string Id
		{
			get
			{
				return _id;
			}
		}

		public string Url
		{
			get
			{
				return _job.Files()[0].RemoteName;
			}
		}

		public string Local
		{
			get
			{
				return _job.Files()[0].LocalName;
			}
		}

		public string ErrorDescription
		{
			get
			{
				return _job.ErrorDescription;
			}
		}

		public decimal Received
		{
			get
			{
				_received = _job.Files()[0].Progress.BytesTransferred;
				return _received;
			}
		}

		public decimal Size
		{
			get
			{
				_size = _job.Files()[0].Progress.BytesTotal;
				return _size;
			}
		}

		public JobInformationStates State
		{
			get
			{
				_state = (JobInformationStates)_job.State;
				return _state;
			}
		}
		#endregion

		#region Operation
		public void Cancel()
		{
			_job.Cancel();
		}

		public void Resume()
		{
			_job.ResumeJob();
		}

		public void Suspend()
		{
			_job.Suspend();
		}

		public void SetCredential(string username, string password)
		{
			_job.SetCredential(username, password);
		}
		#endregion

		#region States
		public bool IsChanged
		{
			get
			{
				bool toRet = true;

				// Both values must match for false. After reading State and Received at 500 bytes,
				// IsChanged stays false until the state changes or more bytes arrive; before any
				// read, the stored values are the defaults.
				if ( (int)this._state == (int)this._job.State )
				{
					if ( this._received == this._job.Files()[0].Progress.BytesTransferred )
						toRet = false;
				}

				return toRet;
			}
		}
		#endregion
	}
}
