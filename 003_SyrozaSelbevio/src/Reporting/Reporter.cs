/*
 * Defines reporting enums whose members each carry a StringValue attribute holding a string for
 * that member; the attribute type comes from Syroza.Selbevio.Util.
 */
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Reporting {
	public enum EventType
	{
		/// <summary>
		/// Play is set to 1, so the rest run from Time 2 through Ad 9, and the default value 0
		/// matches no member.
		/// </summary>
		[StringValue("play")]
		Play = 1,
		[StringValue("time")]
		Time,
		[StringValue("pause")]
		Pause,
		[StringValue("resume")]
		Resume,
		[StringValue("skip")]
		Skip,
		[StringValue("finish")]
		Finish,
		[StringValue("error")]
		Error,
		[StringValue("buffering")]
		Buffering,
		[StringValue("ad")]
		Ad
	}

	public enum KafkaActionType
	{
		[StringValue("MusicFeedClicked")]
		MusicFeedClicked,
		[StringValue("AddToFavorites")]
		AddToFavorites,
		[StringValue("RemoveFromFavorites")]
		RemoveFromFavorites
	}

	public enum KafkaDisplayActionType
	{
		[StringValue("Button")]
		Button,
		[StringValue("Link")]
		Link,
		[StringValue("Icon")]
		Icon
	}

	public enum KafkaEventType
	{
		[StringValue("ActionClicked")]
		ActionClicked,
		[StringValue("FBAttributed")]
		FBAttributed
	}

	public enum OriginatingContextType
	{
		[StringValue("Carousel")]
		Carousel,
		[StringValue("Search")]
		Search,
		[StringValue("Grid")]
		Grid
	}
}
