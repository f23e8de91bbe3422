/*
 * Shows the audio effects settings for bass boost and virtualizer and sends the user's changes
 * back through the session. The constructor reads Session.AvailableAudioFx, makes each control
 * visible only when its effect is present, seeds its strength and subscribes to its change event.
 * Each change is packed into a JsonObject with Enable and RoundedStrength keys and passed to
 * Session.SendFxChangedMessage, and Dispose unsubscribes both handlers.
 */
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;

using Hyena;
using Hyena.Json;

using AudioFxType = Syroza.Selbevio.Player.AudioFx.AudioFxType;

namespace Syroza.Selbevio.UI.Presenters
{
    public class AudioFxSettingsPresenter : Presenter<IAudioFxSettingsView>
    {
        const string TAG = "AudioFxSettingsPresenter";

        public AudioFxSettingsPresenter (IAudioFxSettingsView view) : base (view)
        {
            // The header title is set only when the view has a header.
            if (view.HeaderView != null) {
                view.HeaderView.Title = Vernacular.Catalog.GetString ("Audio Effects");
            }

            IDictionary<AudioFxType, JsonObject> effects = Session.AvailableAudioFx;

            // check bass boost
            JsonObject object_holder;
            // A disabled effect is shown with strength 0 whatever RoundedStrength holds; missing
            // keys fall back to the type's default through GetValueOrDefault.
            if (effects.TryGetValue (AudioFxType.BassBoost, out object_holder)) {
                view.BassBoostVisible = true;

                // figure out strength
                view.BassBoostStrength = object_holder.GetValueOrDefault<bool> ("Enable") ?
                    object_holder.GetValueOrDefault<int> ("RoundedStrength") : 0;

                view.BassBoostStrengthChanged += OnBassBoostStrengthChanged;
            } else {
                view.BassBoostVisible = false;
            }

            // Only the local reference is dropped; the stored JsonObject instance in
            // Session.AvailableAudioFx is left intact before the variable is reused for the virtualizer.
            if (object_holder != null) {
                object_holder = null;
            }

            // check virtualizer
            if (effects.TryGetValue (AudioFxType.Virtualizer, out object_holder)) {
                view.VirtualizerVisible = true;

                // figure out strength
                view.VirtualizerStrength = object_holder.GetValueOrDefault<bool> ("Enable") ?
                    object_holder.GetValueOrDefault<int> ("RoundedStrength") : 0;
                view.VirtualizerStrengthChanged += OnVirtualizerStrengthChanged;
            } else {
                view.VirtualizerVisible = false;
            }
        }

        /// <summary>
        /// Enable is derived from the strength: for example 0 sends Enable false with
        /// RoundedStrength 0, and 40 sends Enable true with 40.
        /// </summary>
        void OnBassBoostStrengthChanged (object sender, BassBoostStrengthChangedArgs args)
        {
            JsonObject object_holder = new JsonObject ();
            object_holder.Add ("Enable", args.Strength > 0 ? true : false);
            object_holder.Add ("RoundedStrength", args.Strength);
            Session.SendFxChangedMessage (TAG, AudioFxType.BassBoost, object_holder);
        }

        void OnVirtualizerStrengthChanged (object sender, VirtualizerStrengthChangedArgs args)
        {
            JsonObject object_holder = new JsonObject ();
            object_holder.Add ("Enable", args.Strength > 0 ? true : false);
            object_holder.Add ("RoundedStrength", args.Strength);
            Session.SendFxChangedMessage(TAG, AudioFxType.Virtualizer, object_holder);
        }

        /// <summary>
        /// Both handlers are removed whether or not the constructor attached them, since an effect
        /// may have been absent.
        /// </summary>
        public override void Dispose ()
        {
            View.BassBoostStrengthChanged -= OnBassBoostStrengthChanged;
            View.VirtualizerStrengthChanged -= OnVirtualizerStrengthChanged;

            base.Dispose ();
        }
    }
}
