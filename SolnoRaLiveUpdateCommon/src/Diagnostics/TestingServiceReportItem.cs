/*
 * Defines the possible test results, the delegate used for test notifications, and one report
 * entry that pairs a test's description with its result and error message.
 */
using System;

namespace SolnoRa.LiveUpdate.Common.Diagnostics
{
	public delegate void TestingServiceEventHandler(object sender, TestingServiceEventArgs e);

	[Serializable]
	public enum TestingServiceResults
	{
		/// <summary>
		/// None is the first value, so a new report item reports None until Result is set.
		/// </summary>
		None, Passed, Failed, Aborted
	};

	/// <summary>
	/// Summary description for TestingServiceReportItem.
	/// </summary>
	[Serializable]
	public class TestingServiceReportItem
	{
		private TestingServiceResults _result;
		private string _description = string.Empty;
		private string _errorMessage = string.Empty;

		public TestingServiceReportItem()
		{
		}

		public string Description
		{
			get{return _description;}
			set{_description=value;}
		}

		public TestingServiceResults Result
		{
			get{return _result;}
			set{_result=value;}
		}

		public string ErrorMessage
		{
			get{return _errorMessage;}
			set{_errorMessage=value;}
		}
	}
}
