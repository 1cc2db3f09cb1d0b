using System;
using System.Collections;
using System.Threading;

namespace SolnoRa.LiveUpdate.Common.Diagnostics
{
	/// <summary>
	/// One diagnostic check on the given settings. Test returns the result or throws
	/// TestingServiceException with what went wrong.
	/// </summary>
	public abstract class TestingServiceBase
	{
		private Settings _configuration;

		protected TestingServiceBase(Settings configuration)
		{
			_configuration = configuration;
		}

		protected Settings Configuration
		{
			get { return _configuration; }
		}

		public abstract string Name { get; }
		public abstract string Description { get; }

		protected abstract TestingServiceResults Test();

		/// <summary>
		/// Tries to mend what the test found; nothing by default.
		/// </summary>
		protected virtual void Resolve()
		{
		}

		/// <summary>
		/// Runs the test; an exception gives Failed with the exception.
		/// </summary>
		public TestingServiceEventArgs ExecuteTest()
		{
			try
			{
				return new TestingServiceEventArgs(Test(), null);
			}
			catch (Exception ex)
			{
				return new TestingServiceEventArgs(TestingServiceResults.Failed, ex);
			}
		}

		public void BeginTest()
		{
			new Thread(delegate() { ExecuteTest(); }).Start();
		}

		public void BeginResolve()
		{
			new Thread(new ThreadStart(Resolve)).Start();
		}
	}

	public class TestingServiceEventArgs : EventArgs
	{
		private TestingServiceResults _result;
		private Exception _exception;

		public TestingServiceEventArgs(TestingServiceResults result, Exception exception)
		{
			_result = result;
			_exception = exception;
		}

		public TestingServiceResults Result
		{
			get { return _result; }
		}

		public Exception Exception
		{
			get { return _exception; }
		}
	}

	public class TestingServiceCollection : CollectionBase
	{
		public TestingServiceBase Add(TestingServiceBase service)
		{
			InnerList.Add(service);
			return service;
		}

		public TestingServiceBase this[int index]
		{
			get { return InnerList[index] as TestingServiceBase; }
		}
	}

	[Serializable]
	public class TestingServiceReportItemCollection : CollectionBase
	{
		public TestingServiceReportItem Add(TestingServiceReportItem item)
		{
			InnerList.Add(item);
			return item;
		}

		public TestingServiceReportItem this[int index]
		{
			get { return InnerList[index] as TestingServiceReportItem; }
		}
	}
}
