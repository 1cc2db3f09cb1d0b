/*
 * Drives the scheduler end to end. Each test adds tasks to a fresh Scheduler and attaches a Work
 * registration that counts checks and starts. It subscribes to the scheduler's events, starts it,
 * waits on a signal set from an event handler, then stops it before checking counters and task
 * state. Waits are bounded, so a task that never runs fails the test instead of hanging it. The
 * last test writes a scheduler to a config file and reads it back.
 */
using System;
using System.IO;
using System.Threading;
using SolnoRa.Runtime.Services.Schedulation;
using Xunit;

namespace SolnoRa.LiveUpdate.Tests
{
	public class SchedulerTests
	{
		/// <summary>
		/// Counts its calls; Allow decides what the check answers, and a refusal also leaves a
		/// message on the task.
		/// </summary>
		private class Work : TaskRegistration
		{
			public bool Allow = true;
			public int Checks, Starts;

			public Work(Task task) : base(task)
			{
				task.Register(this);
			}

			public override bool CheckTask()
			{
				Checks++;
				if (!Allow)
					Task.LastErrorMessage = "rifiutato";
				return Allow;
			}

			public override void StartTask()
			{
				Starts++;
				// Ends the run at once, so a started task completes without doing any work.
				StopTask();
			}
		}

		private static Task Add(Scheduler scheduler, string id)
		{
			Task task = scheduler.SystemTasks.Add(new Task());
			task.Id = id;
			return task;
		}

		private static void Wait(ManualResetEvent e)
		{
			Assert.True(e.WaitOne(5000), "il task non è terminato");
		}

		[Fact]
		public void DueActivatedTaskRunsThroughCheckAndStartWithEventsAndNextCustomDate()
		{
			Scheduler scheduler = new Scheduler();
			Task task = Add(scheduler, "a");
			task.Activated = true;
			task.Mode = TaskStartModes.Custom;
			// With two hours and thirty minutes the next date lands about 150 minutes after the
			// run, which the last assertion checks with a minute either side.
			task.CustomHours = 2;
			task.CustomMinute = 30;
			Work work = new Work(task);
			int started = 0;
			ManualResetEvent done = new ManualResetEvent(false);
			scheduler.TaskStart += delegate(object s, SchedulerTaskEventArgs e) { started++; };
			scheduler.TaskComplete += delegate(object s, SchedulerTaskEventArgs e) { if (e.Task == task) done.Set(); };
			scheduler.Start();
			Wait(done);
			scheduler.Stop();

			Assert.Equal(1, started);
			Assert.Equal(1, work.Checks);
			Assert.Equal(1, work.Starts);
			Assert.False(task.NeverExecuted);
			Assert.True(task.CanForce);
			Assert.InRange((DateTime.Now - task.LastDate).TotalSeconds, 0, 10);
			Assert.InRange((task.Date - DateTime.Now).TotalMinutes, 149, 151);
		}

		[Fact]
		public void InactiveTaskIsSkippedForcedAndImmediateOnesRunAndWeeklyKeepsDayAndHour()
		{
			Scheduler scheduler = new Scheduler();
			Task inactive = Add(scheduler, "inactive");
			// Activated is never set, so this past date alone must not make it run.
			inactive.Date = DateTime.Now.AddDays(-1);
			Work idle = new Work(inactive);
			Task forced = Add(scheduler, "forced");
			forced.Mode = TaskStartModes.weekly;
			forced.Date = new DateTime(2006, 6, 13, 14, 0, 0);
			// Force makes this task run though it is not activated; after the run Force is cleared
			// and the weekly date moves ahead, keeping the Tuesday and 14:00 of the original.
			forced.Force = true;
			Work forcedWork = new Work(forced);
			Task immediate = Add(scheduler, "immediate");
			immediate.StartImmediatly = true;
			Work immediateWork = new Work(immediate);
			CountdownEvent done = new CountdownEvent(2);
			scheduler.TaskComplete += delegate(object s, SchedulerTaskEventArgs e) { done.Signal(); };
			scheduler.Start();
			Assert.True(done.Wait(5000));
			// Two completions are awaited first; this pause then leaves time for any further run,
			// so the exact counts below also show that nothing ran twice and the inactive task
			// never ran.
			Thread.Sleep(2500);
			scheduler.Stop();

			Assert.Equal(0, idle.Checks);
			Assert.Equal(1, forcedWork.Starts);
			Assert.Equal(1, immediateWork.Starts);
			Assert.False(forced.Force);
			Assert.Equal(DayOfWeek.Tuesday, forced.Date.DayOfWeek);
			Assert.Equal(14, forced.Date.Hour);
			Assert.InRange((forced.Date - DateTime.Now).TotalDays, 0, 7);
		}

		[Fact]
		public void RefusedCheckRaisesTaskErrorWithoutStartingAndKeepsTheMessage()
		{
			Scheduler scheduler = new Scheduler();
			Task task = Add(scheduler, "refused");
			task.Force = true;
			Work work = new Work(task);
			// A refused check raises TaskError instead of starting, leaves NeverExecuted set and
			// keeps the message the check wrote.
			work.Allow = false;
			ManualResetEvent error = new ManualResetEvent(false);
			scheduler.TaskError += delegate(object s, SchedulerTaskEventArgs e) { error.Set(); };
			scheduler.Start();
			Wait(error);
			scheduler.Stop();

			Assert.Equal(0, work.Starts);
			Assert.True(task.NeverExecuted);
			Assert.Equal("rifiutato", task.LastErrorMessage);
		}

		[Fact]
		public void WrittenSchedulerReadsBackAndAbsentFileGivesEmptyOne()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
			// A path that does not exist reads as a scheduler with no tasks.
			Assert.Empty(Scheduler.Read(path).SystemTasks);

			Scheduler scheduler = Scheduler.Read(path);
			Task task = Add(scheduler, "::DOWNLOADMANAGER_TASK::");
			task.Mode = TaskStartModes.daily;
			task.Date = new DateTime(2006, 6, 13, 14, 0, 0);
			task.Activated = true;
			// Write is given no path; the file read back below is the one Read was given.
			Assert.True(scheduler.Write());

			Task read = Scheduler.Read(path).SystemTasks["::DOWNLOADMANAGER_TASK::"];
			// Deleted before the assertions, so a failing one does not leave the file behind.
			File.Delete(path);
			Assert.Equal(TaskStartModes.daily, read.Mode);
			Assert.Equal(task.Date, read.Date);
			Assert.True(read.DateAssigned && read.Activated && read.NeverExecuted);
		}
	}
}
