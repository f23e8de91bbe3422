/*
 * A track list adapter for an EditableListView that keeps a stable long id for each row so rows
 * can be reordered, removed with a collapse animation and appended. Each track gets a string key
 * made of its ObjectKey followed by a number, kept both in track_keys (row order) and in
 * track_id_map (key to id). Adapter positions are turned into list indexes by GetIndex, which in
 * portrait subtracts one and in landscape leaves the position unchanged. Reorders and deletions
 * are reported outward through the ListReordered and TrackDeleted events.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Util;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Data;

using Selbevio.Android.Util;

namespace Selbevio.Android.UI.Adapters {

	public class EditableTrackListAdapter : TrackListAdapter {

		const string TAG = "EditableTrackListAdapter";
		const int INVALID_ID = -1;

		private bool is_playlist_edit_mode;
		private bool performing_action;
		private EditableListView editable_list_view;

		/// <summary>
		/// Maps each row key to its stable id; track_keys holds the same keys in row order.
		/// </summary>
		Dictionary<string, int> track_id_map = new Dictionary<string, int> ();
		List<ObjectKey> track_keys = new List<ObjectKey> ();
		/// <summary>
		/// Next id to hand out in AddTrackToAdapter; SetKeys starts it at the key count so new ids
		/// follow the ones it assigned.
		/// </summary>
		int next_id;

		public EditableTrackListAdapter (Context context, ListModel<Track> tracks, EditableListView listView, Syroza.Selbevio.Data.Source trackSourceContext, bool displayArtwork, bool displayArtists, ObjectKey selectedTrack, bool syncedOnly = false) : base(context, tracks, trackSourceContext, displayArtwork, displayArtists, selectedTrack, syncedOnly)
		{
			this.editable_list_view = listView;
			SetKeys (tracks);
		}



		public bool IsPlaylistEditMode
		{
			get { return is_playlist_edit_mode; }
			set { is_playlist_edit_mode = value; }
		}

		public bool IsPerformingAction
		{
			get { return performing_action; }
			set { performing_action = value; }
		}

		/// <summary>
		/// Position is shifted by GetIndex before lookup; only shifted indexes from 0 up to the map
		/// count yield an id, and everything else returns INVALID_ID.
		/// </summary>
		public override long GetItemId (int position){
			position = GetIndex (position);
			if (position >= 0 && position < track_id_map.Count) {
				var key = track_keys [position];
				var dicVal = track_id_map [key];
				return dicVal;
			}
			return INVALID_ID;
		}

		public override bool HasStableIds => true;

		public override Java.Lang.Object GetItem (int position)
		{
			return (string)track_keys [position];
		}

		public bool SwapTracksAndKeysFromAdapter (int indexOne, int indexTwo)
		{
			// Accepts only adapter positions from 1 to List.Count, checked before the GetIndex
			// shift.
			if (indexOne <= 0 || indexOne > List.Count || indexTwo <= 0 || indexTwo > List.Count) {
				return false;
			}
			indexOne = GetIndex (indexOne);
			indexTwo = GetIndex (indexTwo);
			var trackOne = List [indexOne];
			// The track is moved by removal and reinsertion, while the two keys are exchanged in
			// place.
			List.RemoveAt(indexOne);
			List.Insert (indexTwo, trackOne);
			var keyOriginalOne = track_keys [indexOne];
			track_keys [indexOne] = track_keys[indexTwo];
			track_keys [indexTwo] = keyOriginalOne;

			return true;
		}


		public void RemoveTrackFromAdapter(int index){
			if (index <= 0 || index > List.Count) {
				Log.Warn (TAG, "index {0} out of bounds while calling RemoveTrackFromAdapter", index);
				return;
			}

			// Key and view are looked up first, because GetItemId reads the maps that are cleared
			// on the next lines.
			var key = track_keys [GetIndex (index)];
			var view = editable_list_view.GetViewForID (GetItemId (index));
			track_id_map.Remove (key);
			track_keys.Remove (key);

			// The track stays in List until the collapse animation ends; its completion callback
			// removes it and clears IsPerformingAction.
			AnimateRemoval (view, GetIndex(index));
		}

		void AnimateRemoval (View view, int index)
		{
			var anim = new CollapseExpandAnimation (view, true, 0);
			editable_list_view.RunAnimation (anim, null, null, (s, e) => {
				view.Visibility = ViewStates.Visible;
				List.RemoveAt (index);
				IsPerformingAction = false;
			});
		}

		public void AddTrackToAdapter(ObjectKey t){
			// The suffix is the current key count, so with three keys the new key ends in 3; if
			// that key is taken, a leading "0" is prefixed.
			var key = t + track_keys.Count;
			if (track_id_map.ContainsKey(key)) {
				key = key.Insert (0, "0");
			}
			track_id_map.Add (key, next_id++);
			track_keys.Add (key);
			List.Add (t);

			IsPerformingAction = false;
		}

		public void SetKeys(ListModel<Track> tracks)
		{
			track_id_map.Clear ();
			track_keys.Clear ();
			if (tracks != null) {
				for (int i = 0; i < tracks.Count; i++) {
					// Appending the index keeps keys distinct when the same track appears twice,
					// and each id equals the track's starting index.
					var key = tracks [i].ObjectKey + i;
					track_id_map.Add (key, i);
					track_keys.Add (key);
				}
			}
			next_id = track_keys.Count;
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			var listItemView = new EditableListItemView (Context, activated_listener, action_activated_listener);
			listItemView.SetItemSwitcherActions (editable_list_view.OnDeletion, editable_list_view.OnItemSelectionStart);
			return listItemView;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var view = base.GetView (position, convertView, parent);
			if (view is EditableListItemView) 
				((EditableListItemView)view).CheckEditMode (IsPlaylistEditMode);
			return view;
		}

		public event Action<ListModel<Track>> ListReordered;

		public void OrderChanged(){
			var handler = ListReordered;
			if (handler != null) {
				handler (this.List);
			}
		}

		public event Action<ObjectKey, int> TrackDeleted;

		public void DeleteItem(int index){
			var handler = TrackDeleted;
			// The handler gets the track's ObjectKey and the unshifted adapter index; nothing is
			// raised when no handler is attached.
			if (handler != null && index > 0 && index <= List.Count) {
				var track = List [GetIndex(index)];
				handler (track.ObjectKey, index);
			} else {
				Log.Warn (TAG, "index {0} out of bounds while calling DeleteItem", index);
			}
		}

		/// <summary>
		/// In portrait, position 1 becomes index 0; in landscape, position 1 stays 1.
		/// </summary>
		private int GetIndex (int index)
		{
			return DeviceHelper.IsLandscape ? index : index - 1;
		}
	}

}
