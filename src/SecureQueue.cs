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
		private readonly ManualResetEvent dataAvailable = new ManualResetEvent(false);

		/// <param name="initialCapacity">room reserved for items</param>
		/// <param name="name">the caller's label for the queue; nothing reads it</param>
		public SecureQueue(int initialCapacity, string name)
		{
			items = new List<T>(initialCapacity);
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
