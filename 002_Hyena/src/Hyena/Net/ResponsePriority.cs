namespace Hyena.Net
{
	/// <summary>
	/// Ordered from lowest to highest. Values run 0 to 4, with Normal as 2; Auto (5) leaves the
	/// choice to the request.
	/// </summary>
	public enum ResponsePriority
	{
		VeryLow,
		Low,
		Normal,
		High,
		VeryHigh,
		Auto
	}
}
