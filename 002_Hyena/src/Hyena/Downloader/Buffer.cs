namespace Hyena.Downloader
{
	/// <summary>
	/// A byte array and how much of it holds data.
	/// </summary>
	public class Buffer
	{
		public byte [] Data { get; set; }
		public int Length { get; set; }
	}
}
