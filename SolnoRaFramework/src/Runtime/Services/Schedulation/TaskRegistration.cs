using System;

namespace SolnoRa.Runtime.Services.Schedulation
{
	/// <summary>
	/// The work behind a task. CheckTask says whether it may run now; StartTask does it and must
	/// end with StopTask, which records the run and raises TaskComplete.
	/// </summary>
	public abstract class TaskRegistration
	{
		private Task _task;

		protected TaskRegistration(Task task)
		{
			_task = task;
		}

		public Task Task
		{
			get { return _task; }
		}

		public virtual bool CheckTask()
		{
			return true;
		}

		public abstract void StartTask();

		public void StopTask()
		{
			_task.EndRun(true);
		}
	}
}
