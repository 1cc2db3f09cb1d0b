/*
 * Holds the items produced by a diagnostic run; the list is created in the constructor and only
 * exposed through a getter, so it is never null.
 */
using System;

namespace SolnoRa.LiveUpdate.Common.Diagnostics
{
	/// <summary>
	/// Summary description for TestingServiceReport.
	/// </summary>
	[Serializable]
	public class TestingServiceReport
	{
		private TestingServiceReportItemCollection _items;

		public TestingServiceReport()
		{
			_items = new TestingServiceReportItemCollection();
		}

		public TestingServiceReportItemCollection Items
		{
			get{return _items;}
		}

		
	}
}
