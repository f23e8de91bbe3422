/*
 * Wraps a Queue<T> so every access takes one shared lock, and after each enqueue raises ItemsAdded
 * through a caller-supplied dispatcher, passing the queue itself as the argument. Subclasses reach
 * the lock, the queue and the dispatcher directly, and can override OnCollectionHasItems to change
 * when notification happens.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Syroza.Util;

namespace Hyena.Collections
{
	public class ThreadsafeQueue<T>
	{
		protected readonly object mutex = new object();
		protected readonly Queue<T> queue = new Queue<T> ();
		protected Action<Action> dispatcher;

		private Action<object> cr;

		public event Action<object> ItemsAdded {
			// Lock-free subscribe: it retries CompareExchange until no other thread has changed
			// the delegate between the read and the swap.
			add {
				Action<object> original, current = cr;
				do {
					original = current;
					current = Interlocked.CompareExchange (ref cr, 
						(Action<object>)Delegate.Combine (original, value),
						original);
				} while (current != original);
			}
			remove {
				Action<object> original, current = cr;
				do {
					original = current;
					current = Interlocked.CompareExchange (ref cr, 
						(Action<object>)Delegate.Remove (original, value),
						original);
				} while (current != original);
			}
		}

		public ThreadsafeQueue (Action<Action> dispatcher)
		{
			// Must use the main thread dispatcher or the event will fire on another
			// thread when it should fire on the UI thread
			Syroza.Util.Conditions.CheckNotNull (dispatcher, null);
			this.dispatcher = dispatcher;
		}

		public T Dequeue ()
		{
			lock (this.mutex)
			{
				return this.queue.Dequeue();
			}
		}

		public void Enqueue (IEnumerable<T> items)
		{
			lock (this.mutex) {
				foreach (T item in items) {
					this.queue.Enqueue (item);
				}
			}
			// Raised after the lock is released, so handlers never run while the mutex is held.
			OnCollectionHasItems ();
		}

		public void Enqueue (T item)
		{
			lock (this.mutex) {
				this.queue.Enqueue (item);
			}
			OnCollectionHasItems ();
		}

		public T Peek ()
		{
			lock (this.mutex) {
				return this.queue.Peek ();
			}
		}

		public int Count {
			get { lock (this.mutex) { return this.queue.Count; }}
		}

		protected virtual void OnCollectionHasItems ()
		{
			// The local copy keeps a concurrent unsubscribe from nulling the delegate between the
			// check and the call.
			var handler = this.cr;
			if (handler != null) {
				dispatcher (() => handler (this));
			}
		}
	}
}
