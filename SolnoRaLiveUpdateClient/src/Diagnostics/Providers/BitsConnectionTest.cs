/*
 * Checks that a background download can be made through the BITS manager by fetching a test file
 * into the temp folder. Test deletes any earlier copy of that file, cancels leftover jobs with the
 * test display name, creates a job with the configured proxy, starts it and blocks for up to two
 * minutes on a ManualResetEvent. The three job event handlers share _event and _failed with Test
 * and signal the event. The Error and Cancelled paths set _failed, and the Transferred state in
 * job_Change clears it. After the wait Test completes or cancels the job, and turns a failure into
 * a TestingServiceException carrying the job's error description.
 */
using System;
using System.Threading;
using SolnoRa.LiveUpdate.Common.Diagnostics;
using System.IO;

namespace SolnoRa.LiveUpdate.Client.Diagnostics.Providers
{
    public class BitsConnectionTest : TestingServiceBase
    {
        /// <summary>
        /// Exists only during the wait in Test, so every handler tests it for null before calling
        /// Set.
        /// </summary>
        private ManualResetEvent _event;
        /// <summary>
        /// Written by the handlers and read by Test after the wait; true stands for an error, a
        /// cancellation or a timeout.
        /// </summary>
        private bool _failed;

        public BitsConnectionTest(Common.Settings configuration)
            : base(configuration)
        {

        }

        public override string Name
        {
            get { return "BitsConnectionTest"; }
        }

        public override string Description
        {
            get { return "Connessione al Download del Sito Velmora"; }
        }

        protected override TestingServiceResults Test()
        {
            TestingServiceResults _result = TestingServiceResults.Failed;

            // Same fixed path on each run, so an earlier copy is deleted first; a failed delete is
            // ignored.
            string _testfile = Path.Combine(Path.GetTempPath(), "liveupdate.test");
            try
            {
                if (File.Exists(_testfile))
                {
                    File.Delete(_testfile);
                }
            }
            catch { }
            try
            {
                SolnoRa.Runtime.Services.BITS.Manager _manager = new SolnoRa.Runtime.Services.BITS.Manager();
                // Jobs left over with the test display name are cancelled first; an error on any
                // one job is swallowed so the scan goes on.
                foreach (SolnoRa.Runtime.Services.BITS.Job _previouseJob in _manager.GetListofJobs())
                {
                    try
                    {
                        switch (_previouseJob.DisplayName)
                        {
                            case "solnoraliveupdate::test": _previouseJob.Cancel();
                                break;
                        }
                    }
                    catch { }
                }

                // Must be created before ResumeJob, because the handlers can fire as soon as the
                // job runs.
                _event = new ManualResetEvent(false);
                _manager.Proxy = Configuration.Proxy;

                SolnoRa.Runtime.Services.BITS.Job _job = _manager.CreateJob("solnoraliveupdate::test", "Download di test VelmoraLiveUpdate", 0, 0);
                _job.Change += new EventHandler(job_Change);
                _job.Transferred += new EventHandler(job_Transferred);
                _job.Error += new SolnoRa.Runtime.Services.BITS.JobErrorEventHandler(job_Error);
                _job.AddFile("http://downloads.velmora.example/downloads/testliveupdate.zip", _testfile);
                _job.ResumeJob();
                // A wait that times out with no handler fired counts as failed.
                if (!_event.WaitOne(new System.TimeSpan(0, 2, 0), true))
                    _failed = true;
                // Closed and set to null, so events the job raises later skip the Set call.
                _event.Close();
                _event = null;

                // A Transferred job is completed; any other state except Acknowledged, which means
                // already completed (for example by a handler), is cancelled. Errors are ignored
                // so they cannot replace the test result.
                try
                {
                    if (_job.State == Runtime.Services.BITS.JobState.Transferred)
                        _job.Complete();
                    else if (_job.State != Runtime.Services.BITS.JobState.Acknowledged)
                        _job.Cancel();
                }
                catch { }

                if (_failed)
                    throw new TestingServiceException(_job.ErrorDescription);

                _result = TestingServiceResults.Passed;
            }
            catch (Exception exc)
            {
                // Every exception, including the one thrown just above, is rewrapped with only its
                // message, so callers get only TestingServiceException from this test.
                throw new TestingServiceException(exc.Message);
            }

            return _result;

        }

        /// <summary>
        /// TransientError and Acknowledged return without signalling, so a retry or an already
        /// completed job leaves the wait running and _failed as it is. Transferred clears _failed,
        /// signals and completes the job. Error and Cancelled set _failed and signal. Other states
        /// do nothing.
        /// </summary>
        private void job_Change(object sender, EventArgs e)
        {
            SolnoRa.Runtime.Services.BITS.Job _job = sender as SolnoRa.Runtime.Services.BITS.Job;
            if (_job != null)
            {
                switch (_job.State)
                {
                    case Runtime.Services.BITS.JobState.TransientError:
                    case Runtime.Services.BITS.JobState.Acknowledged:
                        return;
                    case Runtime.Services.BITS.JobState.Transferred:
                        _failed = false;
                        try
                        {
                            if (_event != null)
                            {
                                _event.Set();
                            }
                        }
                        catch { }
                        try
                        {
                            if (_job != null)
                                _job.Complete();
                        }
                        catch { }
                        break;
                    case Runtime.Services.BITS.JobState.Error:
                    case Runtime.Services.BITS.JobState.Cancelled:
                        _failed = true;
                        try
                        {
                            if (_event != null)
                                _event.Set();
                        }
                        catch { }
                        break;
                }
            }
        }

        /// <summary>
        /// Signals without touching _failed, then completes the job; job_Change can complete the
        /// same job too, so each Complete call sits in its own try block.
        /// </summary>
        private void job_Transferred(object sender, EventArgs e)
        {
            try
            {
                if (_event != null)
                {
                    _event.Set();
                }
            }
            catch { }
            try
            {
                SolnoRa.Runtime.Services.BITS.Job _job = sender as SolnoRa.Runtime.Services.BITS.Job;
                if (_job != null)
                    _job.Complete();
            }
            catch { }
        }

        /// <summary>
        /// Marks the run as failed and wakes Test at once instead of letting it wait out the
        /// timeout.
        /// </summary>
        private void job_Error(object sender, SolnoRa.Runtime.Services.BITS.JobErrorEventArgs args)
        {
            _failed = true;
            try
            {
                if (_event != null)
                    _event.Set();
            }
            catch { }
        }
    }
}
