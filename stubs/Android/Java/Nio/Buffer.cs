// Stand-in of the Android platform: java.nio.Buffer, a capacity with a position and a limit.
using Android.Runtime;

namespace Java.Nio {

	[Register ("java/nio/Buffer", DoNotGenerateAcw=true)]
	public abstract class Buffer : Java.Lang.Object {

		readonly int capacity;
		protected int position;
		protected int limit;

		internal Buffer (int capacity)
		{
			this.capacity = capacity;
			limit = capacity;
		}

		public int Capacity ()
		{
			return capacity;
		}

		public int Remaining ()
		{
			return limit - position;
		}

		public virtual Buffer Clear ()
		{
			position = 0;
			limit = capacity;
			return this;
		}

		/// <summary>
		/// No mark is kept here, so Flip, Clear and Rewind have none to discard as Java's do.
		/// </summary>
		public virtual Buffer Flip ()
		{
			limit = position;
			position = 0;
			return this;
		}

		public int Position ()
		{
			return position;
		}

		public virtual Buffer Position (int newPosition)
		{
			if (newPosition < 0 || newPosition > limit)
				throw new Java.Lang.IllegalArgumentException ("Bad position " + newPosition + "/" + limit);
			position = newPosition;
			return this;
		}

		public virtual Buffer Rewind ()
		{
			position = 0;
			return this;
		}
	}
}
