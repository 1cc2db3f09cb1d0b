/*
 * Runs a set of testing services and gathers their outcomes. Launch runs each test in turn and
 * turns every result into a report item. BeginLaunch and BeginResolve only start each service's
 * test or resolve step and return nothing.
 */
using System;

namespace SolnoRa.LiveUpdate.Common.Diagnostics
{
	/// <summary>
	/// Summary description for Diagnostic.
	/// </summary>

	
	public class Diagnostic
	{
		/// <summary>
		/// Tests run one after another in collection order. An exception carried in the returned
		/// event args is reduced to its message; without one, ErrorMessage keeps its empty default.
		/// </summary>
		public static TestingServiceReport Launch(TestingServiceCollection services)
		{
			TestingServiceReport report = new TestingServiceReport();

			TestingServiceEventArgs passInfo;
			TestingServiceReportItem info;
			foreach(TestingServiceBase service in services)
			{				
				passInfo = service.ExecuteTest();
				info = new TestingServiceReportItem();

				info.Description = service.Description;
				info.Result = passInfo.Result;

				if(passInfo.Exception!=null)
				{
					info.ErrorMessage = passInfo.Exception.Message;
				}
				report.Items.Add(info);
			}
			return report;
		}

		public static void BeginLaunch(TestingServiceCollection services)
		{
			foreach(TestingServiceBase service in services)
			{				
				service.BeginTest();				
			}
			
		}

		public static void BeginResolve(TestingServiceCollection services)
		{

			foreach(TestingServiceBase service in services)
			{				
				service.BeginResolve();				
			}
		}
	}
	
	
}
