/*
 * Sends a vote on a track heard on a station and records a metrics event for it. The vote goes to
 * the player frontend. The event type comes from the vote, and its properties describe the track
 * and, under separate keys, the station source.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Commands
{
    public class StationVoteCommand : SourceCommand
    {
        public StationVoteCommand (Source source, 
		                           Track track,
		                           PlaybackKey playbackKey,
		                           StationVote stationVote,
		                           string originatingUI, 
		                           Action<bool> callback = null)
			: base (source, originatingUI, callback)
		{
			this.track = track;
			playback_key = playbackKey;
			station_vote = stationVote;
		}
		
		/// <summary>
		/// Names the track as the object and moves the station into sourceName and sourceTypeName;
		/// there is no objectKey, unlike the base properties.
		/// </summary>
		protected override Dictionary<string, object> SegmentProperties
		{
			get
			{
				return new Dictionary<string, object>(){
					{ "objectName", track.Name}, 
					{ "objectTypeName", track.GetType().Name}, 
					{ "originatingUI", MetricsOriginatingUI}, 
			        { "sourceName", source.Name}, 
					{ "sourceTypeName", source.GetType().Name}
				};
			}
		}
		
		private SegmentIOEventType SegmentEventType
		{
			get
			{
				// Ban maps to thumbs down and Favorite to thumbs up.
				switch (station_vote) 
				{
				case StationVote.Ban:
					return SegmentIOEventType.ThumbsDown;
				case StationVote.Favorite:
					return SegmentIOEventType.ThumbsUp;
				case StationVote.Skip:
				// Skip and any unlisted vote fall through to ThumbsUndo.
				default:
					return SegmentIOEventType.ThumbsUndo;
				}
			}
		}

		public override void Execute ()
		{
			Station station = source as Station;
			
			// The source must be a Station. A missing track or an empty playback key stops the
			// command before any vote or metrics are sent.
			if (station == null || track == null || playback_key == PlaybackKey.Empty) {
				return;
			}
			
            Player.SelbevioPlayerFrontend.VoteForTrackOnStation(station, playback_key, station_vote);
			SendSourceActionMetrics(SegmentEventType);
		}
		
		private Track track;
		private PlaybackKey playback_key;
		private StationVote station_vote;
    }
}
