using Java.Lang;

namespace Selbevio.Android.UI
{
	/// <summary>
	/// Used to track the position and section of a row.
	/// </summary>
	public class ListItemPositionInfo : Object
	{
		public int PositionInList;
		public int PositionInSource;
		public int Section;

		/// <summary>
		/// The section defaults to zero for lists without sections; list and source positions may
		/// differ when headers are inserted.
		/// </summary>
		public ListItemPositionInfo(int positionInList, int positionInSource, int section = 0)
		{
			this.PositionInList = positionInList;
			this.PositionInSource = positionInSource;
			this.Section = section;
		}
	}
}
