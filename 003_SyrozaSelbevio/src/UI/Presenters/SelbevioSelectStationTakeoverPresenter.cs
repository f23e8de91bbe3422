/*
 * Fills a takeover screen for a source item, saying it can be played by downloading it first and
 * offering a station based on it instead. The constructor looks up the Source for the key,
 * preferring cached data, and stores it for the start-station handler. Texts are chosen from the
 * source's type code. Until the lookup returns, the start button does nothing.
 */
using System;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Syroza.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SelbevioSelectStationTakeoverPresenter : Presenter<ISelbevioSelectStationTakeoverView>
	{
		const string TAG = "SelbevioSelectStationTakeoverPresenter";
		
		private Source source;
		
		public SelbevioSelectStationTakeoverPresenter (ISelbevioSelectStationTakeoverView view, ObjectKey key) : base(view)
		{
			View.StartStationActivated += OnStartStationActivated;
			
			// Both a null key and ObjectKey.Empty skip the lookup, leaving the view unfilled.
			if (key != (string) null && key != ObjectKey.Empty)
			{
				Session.ObjectModels.Get<Source>(key, (source) => {
					// The lookup may complete after disposal; a null source also leaves the screen
					// unfilled.
					if (!Disposed && source != null)
					{
						this.source = source;
						View.SetImageUri(source.IconUri);
						View.SetTakeoverMessage(GetTakeoverTitleText(source.Type), TakeoverSubTitleText);
						View.SetStartStationMessage(GetStartStationText(source.Type));
					}
				}, ObjectModelLoadBehavior.PreferCache);
			}
		}
			
		public void OnStartStationActivated(object sender, EventArgs eventArgs)
		{
			if (!Disposed && source != null)
			{
				// Plays the source's radio key rather than the item itself, then closes the
				// takeover.
				NavigationManager.Play(source.RadioKey, -1, true, false);	
				View.Close();
			}
		}
		
		public override void Dispose ()
		{
			View.StartStationActivated -= OnStartStationActivated;
			base.Dispose ();
		}

		private static string GetTakeoverTitleText(ObjectType type)
		{
			// "a" and "al" share the album wording, "t" gets song and "p" playlist. Any other code
			// logs a warning and hands the view an empty string.
			switch ((string)type)
			{
				case "a":
				case "al":
					return Catalog.GetString("As a [plus_upsell_name] subscriber, you can play this album by downloading it first.");
				case "t":
					return Catalog.GetString("As a [plus_upsell_name] subscriber, you can play this song by downloading it first.");
				case "p":
					return Catalog.GetString("As a [plus_upsell_name] subscriber, you can play this playlist by downloading it first.");
				default:
					Hyena.Log.Warning(TAG, "GetTakeoverTitleText no string for " + type.ToString());
					return string.Empty;
			}
		}
		
		private static string TakeoverSubTitleText
		{
			get
			{
				return Catalog.GetString("Return to the previous screen, then press and hold the music you want to download.");
			}
		}
		
		/// <summary>
		/// Uses the same type codes and fallback as GetTakeoverTitleText.
		/// </summary>
		private static string GetStartStationText(ObjectType type)
		{
			switch ((string)type)
			{
				case "a":
				case "al":
					return Catalog.GetString("Or start a station based on this album");
				case "t":
					return Catalog.GetString("Or start a station based on this song");
				case "p":
					return Catalog.GetString("Or start a station based on this playlist");
				default:
					Hyena.Log.Warning(TAG, "GetStartStationText no string for " + type.ToString());
					return string.Empty;
			}
		}
	}
}
