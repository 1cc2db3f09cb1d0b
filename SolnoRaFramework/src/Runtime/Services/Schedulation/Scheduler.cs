using System;
using System.Threading;
using SolnoRa.Common.Utils;

namespace SolnoRa.Runtime.Services.Schedulation
{
	/// <summary>
	/// Runs the registered tasks of Tasks and SystemTasks: once a second a timer looks for tasks
	/// that are due (activated and past their Date), forced, or waiting for their immediate start,
	/// and runs each on its own thread. The tasks are kept in scheduler.config.
	/// </summary>
	public class Scheduler
	{
		#region Fields

		private TaskCollection _tasks = new TaskCollection();
		private TaskCollection _systemTasks = new TaskCollection();
		private string _path = string.Empty;
		private Timer _timer = null;
		private object _checking = new object();

		#endregion

		#region Events

		public event SchedulerTaskEventHandler TaskStart;
		public event SchedulerTaskEventHandler TaskComplete;
		public event SchedulerTaskEventHandler TaskError;

		#endregion

		#region Properties

		public TaskCollection Tasks
		{
			get { return _tasks; }
		}

		public TaskCollection SystemTasks
		{
			get { return _systemTasks; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// An absent or unreadable file gives an empty scheduler that Write() saves there.
		/// </summary>
		public static Scheduler Read(string path)
		{
			Scheduler scheduler = Misc.ReadXml(typeof(Scheduler), path) as Scheduler;
			if (scheduler == null)
				scheduler = new Scheduler();
			scheduler._path = path;
			return scheduler;
		}

		public bool Write()
		{
			return Misc.WriteXml(this, _path);
		}

		public void Start()
		{
			if (_timer == null)
				_timer = new Timer(new TimerCallback(Check), null, 1000, 1000);
		}

		public void Stop()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}

		private void Check(object state)
		{
			if (!Monitor.TryEnter(_checking))
				return;
			try
			{
				DateTime now = DateTime.Now;
				foreach (TaskCollection tasks in new TaskCollection[] { _systemTasks, _tasks })
				{
					for (int i = 0; i < tasks.Count; i++)
					{
						Task task = tasks[i];
						if (task.IsDue(now))
						{
							task.BeginRun(this);
							new Thread(new ParameterizedThreadStart(Run)) { IsBackground = true }.Start(task);
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
				Monitor.Exit(_checking);
			}
		}

		/// <summary>
		/// CheckTask gates StartTask; a refused check or a failing start ends the run as an error.
		/// </summary>
		private void Run(object state)
		{
			Task task = state as Task;
			try
			{
				if (task.Registration.CheckTask())
				{
					OnEvent(TaskStart, task);
					task.Registration.StartTask();
					return;
				}
			}
			catch (Exception ex)
			{
				task.LastErrorMessage = ex.Message;
			}
			task.EndRun(false);
			OnEvent(TaskError, task);
		}

		internal void OnTaskComplete(Task task)
		{
			OnEvent(TaskComplete, task);
		}

		private void OnEvent(SchedulerTaskEventHandler handler, Task task)
		{
			try
			{
				if (handler != null)
					handler(this, new SchedulerTaskEventArgs(task));
			}
			catch
			{
			}
		}

		#endregion
	}
}
