using System;
using System.Diagnostics;
using System.Threading;

namespace RALMEDEX.Utilities
{
	/// <summary>
	/// Waits on a handle while watching a condition that ends the wait early.
	/// </summary>
	public static class WaitWithCondition
	{
		/// <summary> thrown by Wait as soon as its condition is true </summary>
		public class ConditionMetException : Exception
		{
		}

		/// <summary> how often the condition is checked while waiting </summary>
		private const int PollMillisec = 10;

		/// <summary>
		/// Returns true when handle is set in time and false on timeout; -1 waits without limit.
		/// </summary>
		public static bool Wait(WaitHandle handle, int timeoutMillisec, Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (true)
			{
				int slice = PollMillisec;
				if (timeoutMillisec != Timeout.Infinite)
				{
					slice = (int)Math.Max(0, Math.Min(PollMillisec, timeoutMillisec - watch.ElapsedMilliseconds));
				}
				if (handle.WaitOne(slice))
				{
					return true;
				}
				if (condition())
				{
					throw new ConditionMetException();
				}
				if (timeoutMillisec != Timeout.Infinite && watch.ElapsedMilliseconds >= timeoutMillisec)
				{
					return false;
				}
			}
		}
	}
}
