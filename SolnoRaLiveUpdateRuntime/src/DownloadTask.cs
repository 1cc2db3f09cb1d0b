/*
 * Scheduler registration for the download system task. CheckTask decides whether a run may start
 * by testing the connection. StartTask refreshes the known resources and resumes every suspended
 * one before ending the run.
 */
using System;
using SolnoRa.Common.Utils;
using SolnoRa.Runtime.Services.Schedulation;
using SolnoRa.LiveUpdate.Common;

namespace SolnoRa.LiveUpdate.Runtime
{
	internal class DownloadTask : TaskRegistration
	{
		public const string TASK_ID = "::DOWNLOADMANAGER_TASK::";
		LiveUpdateManager _update = null;

		public DownloadTask(LiveUpdateManager update, SolnoRa.Runtime.Services.Schedulation.Task task) : base(task)
		{
			_update = update;
		}

		public override bool CheckTask()
		{
			bool toRet = false;

			try
			{
				// A failed check stores the exception message on the task and returns false.
				toRet = _update.CheckConnection( base.Task.Description, true);
			}
			catch(Exception exc)
			{
				base.Task.LastErrorMessage = exc.Message;
			}

			return toRet;
		}

		public override void StartTask()
		{
			try
			{
				lock (_update.AvailableResources)
				{
					Misc.WriteDebug("DownloadTask", "StartTask");

					try
					{
						_update.ResourceFinder.Find();
					}
					catch
					{}

					// Each resource is resumed on its own, so one failure does not stop the rest.
					for (int i =_update.AvailableResources.Count-1; i >= 0; i--)
					{
						try
						{
							if (_update.AvailableResources[i] != null)
							{
								if (_update.AvailableResources[i].State == PendingResourceStates.Suspended)
									_update.AvailableResources[i].Resume();
							}
						}
						catch{}
					}
				}
			}
			catch
			{}

			base.StopTask();
		}
	}
}
