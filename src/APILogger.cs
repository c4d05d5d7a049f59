using System;
using System.Diagnostics;

namespace RALMEDEX.Utilities.Logging
{
	/// <summary>
	/// Writes the library's log through System.Diagnostics.Trace; the caller's trace listeners
	/// decide where it goes.
	/// </summary>
	public static class APILogger
	{
		public static void LogString(string s)
		{
			Trace.WriteLine(s);
		}

		public static void LogException(Exception ex)
		{
			Trace.WriteLine(ex.ToString());
		}
	}
}
