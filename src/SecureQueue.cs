using System;
using System.Collections.Generic;
using System.Threading;

namespace RALMEDEX.DASLib.Utility
{
	/// <summary>
	/// A queue that several threads may fill and empty; Enqueue sets its data-available event.
	/// </summary>
	public class SecureQueue<T>
	{
		private readonly List<T> items;
		private readonly string name;
		private readonly ManualResetEvent dataAvailable = new ManualResetEvent(false);

		public SecureQueue(int initialCapacity, string name)
		{
			items = new List<T>(initialCapacity);
			this.name = name;
		}

		/// <summary> appends data behind what is queued </summary>
		public void Enqueue(T[] data)
		{
			lock (items)
			{
				items.AddRange(data);
				dataAvailable.Set();
			}
		}

		/// <summary>
		/// Takes out and returns all that is queued, an empty array when nothing is.
		/// </summary>
		/// <param name="bResetEvent">also reset the data-available event</param>
		public T[] Dequeue(bool bResetEvent)
		{
			lock (items)
			{
				T[] all = items.ToArray();
				items.Clear();
				if (bResetEvent)
				{
					dataAvailable.Reset();
				}
				return all;
			}
		}
	}
}
