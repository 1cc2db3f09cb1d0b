// Stand-in for the Windows Background Intelligent Transfer Service (BITS): a job downloads its
// files over HTTP on a background thread into temporary files, with the job's credentials and
// its manager's proxy, and Complete() hands them over under their local names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

using SolnoRa.Common;

namespace SolnoRa.Runtime.Services.BITS
{
	public class JobFileProgress
	{
		internal long _total = 0;
		internal long _transferred = 0;
		internal bool _completed = false;

		/// <summary>Size of the file, 0 while the server has not told it.</summary>
		public long BytesTotal
		{
			get { return _total; }
		}

		public long BytesTransferred
		{
			get { return _transferred; }
		}
	}

	public class JobFile
	{
		string _remoteName;
		string _localName;
		JobFileProgress _progress = new JobFileProgress();

		internal JobFile(string remoteName, string localName)
		{
			_remoteName = remoteName;
			_localName = localName;
		}

		public string RemoteName
		{
			get { return _remoteName; }
		}

		public string LocalName
		{
			get { return _localName; }
		}

		public JobFileProgress Progress
		{
			get { return _progress; }
		}

		internal string TempName
		{
			get { return _localName + ".tmp"; }
		}
	}

	public class Job
	{
		/// <summary>Wait before a transfer that met a transient (network) error is tried again.</summary>
		const int RETRY_DELAY = 60000;

		Manager _manager;
		string _displayName;
		string _errorDescription = string.Empty;
		string _username = null;
		string _password = null;
		JobState _state = JobState.Suspended;
		List<JobFile> _files = new List<JobFile>();
		HttpWebRequest _request = null;
		int _run = 0;
		object _sync = new object();

		internal Job(Manager manager, string displayName)
		{
			_manager = manager;
			_displayName = displayName;
		}

		#region Properties
		public string DisplayName
		{
			get { return _displayName; }
		}

		public JobState State
		{
			get { return _state; }
		}

		public string ErrorDescription
		{
			get { return _errorDescription; }
		}
		#endregion

		#region Events
		public event EventHandler Change;
		public event EventHandler Transferred;
		public event JobErrorEventHandler Error;
		#endregion

		#region Methods
		public void AddFile(string remoteName, string localName)
		{
			lock (_sync)
				_files.Add(new JobFile(remoteName, localName));
		}

		public JobFile[] Files()
		{
			lock (_sync)
				return _files.ToArray();
		}

		public void SetCredential(string username, string password)
		{
			_username = username;
			_password = password;
		}

		/// <summary>Starts the transfer, or continues it from where it stopped.</summary>
		public void ResumeJob()
		{
			lock (_sync)
			{
				CheckActive();
				if (_files.Count == 0)
					throw new InvalidOperationException("Il job non contiene file da scaricare.");
				if (_state == JobState.Queued || _state == JobState.Connecting || _state == JobState.Transferring || _state == JobState.Transferred)
					return;
				Stop();
				_state = JobState.Queued;
				Thread thread = new Thread(Transfer);
				thread.IsBackground = true;
				thread.Start(_run);
			}
		}

		public void Suspend()
		{
			lock (_sync)
			{
				CheckActive();
				if (_state == JobState.Suspended || _state == JobState.Transferred)
					return;
				Stop();
				_state = JobState.Suspended;
			}
			Raise(Change, EventArgs.Empty);
		}

		public void Cancel()
		{
			lock (_sync)
			{
				CheckActive();
				Stop();
				_state = JobState.Cancelled;
				DeleteTemp();
			}
			Manager.Remove(this);
			Raise(Change, EventArgs.Empty);
		}

		/// <summary>Moves the transferred files to their local names; the job ends Acknowledged.</summary>
		public void Complete()
		{
			lock (_sync)
			{
				if (_state != JobState.Transferred)
					throw new InvalidOperationException("Il job non ha terminato il trasferimento.");
				foreach (JobFile file in _files)
				{
					if (File.Exists(file.LocalName))
						File.Delete(file.LocalName);
					File.Move(file.TempName, file.LocalName);
				}
				_state = JobState.Acknowledged;
			}
			Manager.Remove(this);
		}
		#endregion

		#region Transfer
		private void CheckActive()
		{
			if (_state == JobState.Acknowledged || _state == JobState.Cancelled)
				throw new InvalidOperationException("Il job è già concluso.");
		}

		// Called under _sync: the running transfer, if any, sees a new run number and ends.
		private void Stop()
		{
			_run++;
			if (_request != null)
				_request.Abort();
			Monitor.PulseAll(_sync);
		}

		private void DeleteTemp()
		{
			foreach (JobFile file in _files)
			{
				try
				{
					File.Delete(file.TempName);
				}
				catch
				{}
			}
		}

		// Handlers' exceptions do not reach the transfer, as with the BITS callbacks.
		private void Raise(Delegate handler, EventArgs e)
		{
			try
			{
				if (handler != null)
					handler.DynamicInvoke(this, e);
			}
			catch
			{}
		}

		private bool SetState(int run, JobState state)
		{
			lock (_sync)
			{
				if (run != _run)
					return false;
				_state = state;
			}
			Raise(Change, EventArgs.Empty);
			return true;
		}

		private void Transfer(object run)
		{
			try
			{
				while (true)
				{
					try
					{
						if (!SetState((int)run, JobState.Connecting))
							return;
						foreach (JobFile file in Files())
						{
							if (!file.Progress._completed && !Download(file, (int)run))
								return;
						}
						if (SetState((int)run, JobState.Transferred))
							Raise(Transferred, EventArgs.Empty);
						return;
					}
					catch (Exception exc)
					{
						bool transient = exc is WebException && ((WebException)exc).Status != WebExceptionStatus.ProtocolError;
						lock (_sync)
						{
							if ((int)run != _run)
								return;
							_errorDescription = exc.Message;
						}
						if (!SetState((int)run, transient ? JobState.TransientError : JobState.Error))
							return;
						// as in BITS, Error tells of the Error state only; a transient error is tried again
						if (!transient)
						{
							Raise(Error, new JobErrorEventArgs());
							return;
						}
						lock (_sync)
						{
							Monitor.Wait(_sync, RETRY_DELAY);
							if ((int)run != _run)
								return;
						}
					}
				}
			}
			finally
			{
				lock (_sync)
				{
					if ((int)run == _run)
						_request = null;
					if (_state == JobState.Cancelled)
						DeleteTemp();
				}
			}
		}

		// Downloads one file into its temporary file, continuing what this job already has when the
		// server answers the range; false when the job was stopped meanwhile.
		private bool Download(JobFile file, int run)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(file.RemoteName);
			request.Proxy = GetProxy();
			if (_username != null && _username.Length > 0)
			{
				request.Credentials = new NetworkCredential(_username, _password);
				request.PreAuthenticate = true;
				request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password));
			}
			long have = file.Progress._transferred;
			if (have > 0)
				request.AddRange(have);
			lock (_sync)
			{
				if (run != _run)
					return false;
				_request = request;
			}

			using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
			using (Stream input = response.GetResponseStream())
			{
				if (response.StatusCode != HttpStatusCode.PartialContent)
					have = 0;
				file.Progress._total = response.ContentLength < 0 ? 0 : have + response.ContentLength;
				file.Progress._transferred = have;

				using (FileStream output = new FileStream(file.TempName, FileMode.OpenOrCreate))
				{
					output.SetLength(have);
					output.Seek(have, SeekOrigin.Begin);
					byte[] buffer = new byte[65536];
					DateTime reported = DateTime.MinValue;
					int read;
					while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
					{
						output.Write(buffer, 0, read);
						file.Progress._transferred += read;
						// progress is reported twice a second at most
						if ((DateTime.Now - reported).TotalMilliseconds >= 500)
						{
							reported = DateTime.Now;
							if (!SetState(run, JobState.Transferring))
								return false;
						}
					}
				}
			}

			file.Progress._total = file.Progress._transferred;
			file.Progress._completed = true;
			return true;
		}

		// No proxy, the system's proxy or the configured one with its credentials.
		private IWebProxy GetProxy()
		{
			ProxySettings settings = _manager.Proxy;
			if (settings == null || settings.ConnectionType == ProxySettingsConnectionTypes.DefaultProxy)
				return WebRequest.DefaultWebProxy;
			if (settings.ConnectionType == ProxySettingsConnectionTypes.NoProxy)
				return null;

			WebProxy proxy = new WebProxy(settings.Proxys[0]);
			int slash = settings.Username == null ? -1 : settings.Username.IndexOf('\\');
			switch (settings.AuthenticationType)
			{
				case ProxySettingsAuthenticationTypes.Basic:
					proxy.Credentials = new NetworkCredential(settings.Username, settings.GetPassword());
					break;
				case ProxySettingsAuthenticationTypes.NTLM:
					proxy.Credentials = new NetworkCredential(settings.Username.Substring(slash + 1), settings.GetPassword(), slash < 0 ? string.Empty : settings.Username.Substring(0, slash));
					break;
			}
			return proxy;
		}
		#endregion
	}
}
