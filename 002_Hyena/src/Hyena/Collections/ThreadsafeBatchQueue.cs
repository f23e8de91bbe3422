/*
 * Hands out queued items in batches and sends each item-added notification through Future.Debounce
 * with a 50 ms wait before the base class dispatches ItemsAdded.
 */
using System;
using System.Collections.Generic;

using Syroza.Util;

namespace Hyena.Collections
{
	public class ThreadsafeBatchQueue<T> : ThreadsafeQueue<T>
	{
		readonly int batch_size;
		private TimeSpan wait_time;
		private ICancelable future;

		public ThreadsafeBatchQueue (Action<Action> dispatcher, int batchSize = 10) : base (dispatcher)
		{
			this.batch_size = batchSize;
			this.wait_time = TimeSpan.FromMilliseconds (50);
		}

		public IEnumerable<T> DequeueBatch ()
		{
			var items = new List<T> ();
			lock (this.mutex)
			{
				// Takes at most batch_size items: with a batch size of 10, 23 queued gives 10 and
				// 4 queued gives 4; an empty queue returns null rather than an empty list.
				var toDequeue = (this.queue.Count >= this.batch_size) ? this.batch_size : this.queue.Count;
				if (toDequeue == 0)
					return null; //Nothing else to do

				items.Capacity = toDequeue;
				for (; toDequeue > 0; toDequeue--)
					items.Add (this.queue.Dequeue ());
			}
			return items;
		}

		protected override void OnCollectionHasItems ()
		{
			future = Future.Debounce (future, wait_time, base.OnCollectionHasItems, dispatcher);
		}
	}
}
