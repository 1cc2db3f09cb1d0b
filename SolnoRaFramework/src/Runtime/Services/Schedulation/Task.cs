using System;

namespace SolnoRa.Runtime.Services.Schedulation
{
	/// <summary>
	/// When a task comes due again: Time and daily every day, weekly every week, both at the time
	/// of Date; Custom and CustomDays every CustomHours:CustomMinute after the last run.
	/// </summary>
	public enum TaskStartModes
	{
		Time = 0,
		daily = 1,
		weekly = 2,
		Custom = 3,
		CustomDays = 4
	}

	public delegate void SchedulerTaskEventHandler(object sender, SchedulerTaskEventArgs e);

	public class SchedulerTaskEventArgs : EventArgs
	{
		private Task _task;

		public SchedulerTaskEventArgs(Task task)
		{
			_task = task;
		}

		public Task Task
		{
			get { return _task; }
		}
	}

	/// <summary>
	/// A scheduled operation. Its data is kept in scheduler.config and travels to the panels; the
	/// work itself is done by the TaskRegistration registered on it.
	/// </summary>
	[Serializable]
	public class Task
	{
		#region Fields

		private string _id = string.Empty;
		private string _description = string.Empty;
		private string _note = string.Empty;
		private TaskStartModes _mode = TaskStartModes.Time;
		private DateTime _date = DateTime.MinValue;
		private bool _dateAssigned = false;
		private int _customHours = 0;
		private int _customMinute = 0;
		private bool _activated = false;
		private bool _startImmediatly = false;
		private bool _force = false;
		private DateTime _lastDate = DateTime.MinValue;
		private bool _neverExecuted = true;
		private string _lastErrorMessage = string.Empty;
		private bool _canForce = false;

		[NonSerialized] private TaskRegistration _registration = null;
		[NonSerialized] private Scheduler _scheduler = null;
		[NonSerialized] private bool _running = false;
		[NonSerialized] private bool _pendingStart = false;

		#endregion

		#region Properties

		public string Id
		{
			get { return _id; }
			set { _id = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public string Note
		{
			get { return _note; }
			set { _note = value; }
		}

		public TaskStartModes Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		/// <summary>
		/// Next run; setting it marks the date as assigned.
		/// </summary>
		public DateTime Date
		{
			get { return _date; }
			set
			{
				_date = value;
				_dateAssigned = true;
			}
		}

		public bool DateAssigned
		{
			get { return _dateAssigned; }
			set { _dateAssigned = value; }
		}

		public int CustomHours
		{
			get { return _customHours; }
			set { _customHours = value; }
		}

		public int CustomMinute
		{
			get { return _customMinute; }
			set { _customMinute = value; }
		}

		public bool Activated
		{
			get { return _activated; }
			set { _activated = value; }
		}

		/// <summary>
		/// Runs once as soon as the task is registered, activated or not.
		/// </summary>
		public bool StartImmediatly
		{
			get { return _startImmediatly; }
			set { _startImmediatly = value; }
		}

		/// <summary>
		/// Asks for a run at the next check, whatever the date; cleared when the run begins.
		/// </summary>
		public bool Force
		{
			get { return _force; }
			set { _force = value; }
		}

		public DateTime LastDate
		{
			get { return _lastDate; }
			set { _lastDate = value; }
		}

		public bool NeverExecuted
		{
			get { return _neverExecuted; }
			set { _neverExecuted = value; }
		}

		public string LastErrorMessage
		{
			get { return _lastErrorMessage; }
			set { _lastErrorMessage = value; }
		}

		/// <summary>
		/// True while the task is registered and not running, so that a run can be forced.
		/// </summary>
		public bool CanForce
		{
			get { return _canForce; }
			set { _canForce = value; }
		}

		internal TaskRegistration Registration
		{
			get { return _registration; }
		}

		#endregion

		#region Methods

		public void Register(TaskRegistration registration)
		{
			_registration = registration;
			_pendingStart = true;
			_canForce = !_running;
		}

		public void UnRegister()
		{
			_registration = null;
			_canForce = false;
		}

		/// <summary>
		/// Copies what the panels edit (not the run history) onto the given task.
		/// </summary>
		public void CopyTo(Task task)
		{
			task.Description = _description;
			task.Note = _note;
			task.Mode = _mode;
			task._date = _date;
			task.DateAssigned = _dateAssigned;
			task.CustomHours = _customHours;
			task.CustomMinute = _customMinute;
			task.Activated = _activated;
			task.StartImmediatly = _startImmediatly;
		}

		internal bool IsDue(DateTime now)
		{
			return _registration != null && !_running
				&& (_force || (_pendingStart && _startImmediatly) || (_activated && (!_dateAssigned || _date <= now)));
		}

		internal void BeginRun(Scheduler scheduler)
		{
			_scheduler = scheduler;
			_running = true;
			_canForce = false;
			_force = false;
			_pendingStart = false;
			_lastErrorMessage = string.Empty;
		}

		/// <summary>
		/// Ends a run: a completed one is recorded as executed; either way the next date follows
		/// the mode.
		/// </summary>
		internal void EndRun(bool completed)
		{
			DateTime now = DateTime.Now;
			if (completed)
			{
				_lastDate = now;
				_neverExecuted = false;
			}
			switch (_mode)
			{
				case TaskStartModes.Custom:
				case TaskStartModes.CustomDays:
					Date = now.AddHours(_customHours).AddMinutes(_customMinute);
					break;
				default:
					DateTime next = now.Date + _date.TimeOfDay;
					if (_mode == TaskStartModes.weekly)
						next = next.AddDays(((int)_date.DayOfWeek - (int)now.DayOfWeek + 7) % 7);
					if (next <= now)
						next = next.AddDays(_mode == TaskStartModes.weekly ? 7 : 1);
					Date = next;
					break;
			}
			_running = false;
			_canForce = _registration != null;
			if (completed && _scheduler != null)
				_scheduler.OnTaskComplete(this);
		}

		#endregion
	}
}
